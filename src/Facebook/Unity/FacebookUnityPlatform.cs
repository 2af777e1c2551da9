/*
 * Lists the platforms this layer distinguishes; Unknown is the default zero value.
 */
using UnityEngine;

namespace Facebook.Unity
{
    public enum FacebookUnityPlatform
    {
        Unknown,
        Android,
        IOS,
        WebGL,
        WebPlayer
    }
}
