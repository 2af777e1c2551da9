/*
 * Base for MonoBehaviours that expose a static Instance. The first Awake claims it; later
 * instances only log an error and stay alive, and this class never clears it.
 */
using MelriLor.Core;
using UnityEngine;

public abstract class SingletonInstance<T> : MonoBehaviour where T : SingletonInstance<T> 
{

	protected SingletonInstance() { }

	public static T Instance{ get ; private set;}

	protected virtual void Awake()
	{
        if (Instance == null)
        {
            Instance = this as T;
        }
        else
        {
            Log.Error("An instance of " + typeof(T) + " already exists");
        }
	}
}
