/*
 * Declares a generic callback taking one result constrained to IResult.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result) where T : IResult;
}
