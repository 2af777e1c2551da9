/*
 * Two generic bases that give a MonoBehaviour type one lazily created static instance that
 * survives scene loads. Singleton reuses a single component already in the scene, or creates a new
 * GameObject to hold one. SingletonBehaviour always builds its own hidden object.
 */
namespace MelriLor.Core
{
	using System;
	using System.Collections.Generic;

	using UnityEngine;
	
	public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		protected static T s_instance;
		
		public static T Instance
		{
			get
			{
				if (s_instance == null)
				{
					// The scene is searched only while the cache is null. With two or more matches
					// the names are logged and s_instance stays null, so Instance returns null and
					// searches again on the next call.
					var objectsOfType = FindObjectsOfType<T>();
					if (objectsOfType.Length == 0)
					{
						var gameObject = new GameObject(typeof(T).Name);
						s_instance = gameObject.AddComponent<T>();
						DontDestroyOnLoad(gameObject);
					}
					else if (objectsOfType.Length == 1)
					{
						s_instance = objectsOfType[0];
					}
					else
					{
						List<string> names = new List<string>();
						foreach(T instance in objectsOfType)
						{
							names.Add (instance.gameObject.name);
						}
						Debug.Log(string.Format("Multiple instances of {0} attached to {1} objects: ", typeof(T).Name, String.Join(", ", names.ToArray())));
					}
				}
				
				return s_instance;
			}
		}
	}
	
	public class SingletonBehaviour<T> : MonoBehaviour where T : MonoBehaviour
	{
		protected static T s_instance;
		protected static GameObject s_gameObject;
		
		public static T Instance
		{
			get
			{
				if (s_instance == null)
				{
					s_gameObject = new GameObject(typeof(T).Name);
					// HideAndDontSave keeps the object out of the hierarchy and out of saved
					// scenes.
					s_gameObject.hideFlags = HideFlags.HideAndDontSave;
					s_instance = s_gameObject.AddComponent<T>();
					DontDestroyOnLoad(s_gameObject);
				}
				
				return s_instance;
			}
		}
	}
}
