using UnityEngine;
using System;
using System.Collections;
using MelriLor.Core;

[Serializable]
public class ResourcesObject
{
	public string ResourcePath;

	protected UnityEngine.Object m_loadedObject; 

	/// <returns>The loaded object as the specified type or NULL.</returns>
	/// <param name="retainReferenceForUnload">Don't retain reference for unload if instantiating from this object. Memory won't be cleaned up propoerly if you do.'</param>
	public T LoadAs<T>(bool retainReferenceForUnload = true) where T : UnityEngine.Object
	{ 
		T loadedObject = null;

		if( m_loadedObject == null )
		{
			loadedObject = Resources.Load<T>( ResourcePath );

			// Without retention the object isn't cached, and Unload cannot release it.
			if( retainReferenceForUnload )
			{
				m_loadedObject = loadedObject;
			}
		}
		else
		{
			loadedObject = m_loadedObject as T;
		}

		return loadedObject;
	}

	public IEnumerator LoadAsync<T>() where T : UnityEngine.Object
	{
		if( m_loadedObject == null )
		{

			// Nothing starts when an object is already cached; a mismatched type caches null.
			ResourceRequest req = Resources.LoadAsync<T>(ResourcePath);
			yield return req;
			m_loadedObject = req.asset as T;
		}
	}

	public T GetLoadedObject<T>() where T : UnityEngine.Object
	{
		return m_loadedObject as T;
	}

	public void Unload()
	{
		if( m_loadedObject != null )
		{
			Type type = m_loadedObject.GetType();

			// Resources.UnloadAsset can't release GameObjects or components, so those are only
			// dropped from the cache.
			if (type != typeof(GameObject) && !type.IsSubclassOf(typeof(Component)))
			{
				Resources.UnloadAsset (m_loadedObject);
			}
		}

		m_loadedObject = null;
	}

	public bool IsValid(){
		return ResourcePath != string.Empty;
	}

}
