/*
 * Extension methods that turn a ResourcesObject into a live GameObject. One form loads the asset
 * as a GameObject and instantiates it; the other reuses that form and then reparents the copy.
 * Both return null for a null or invalid resource.
 */
using UnityEngine;

public static class GameResourcesObject
{
	public static GameObject Instantiate( this ResourcesObject resourcesObject )
	{
		if( resourcesObject == null || resourcesObject.IsValid() == false )
			return null;

		// 에셋을 읽고.
		var prefab = resourcesObject.LoadAs<GameObject>(true);
		// 게임오브젝트를 만든다.
		var go = GameObject.Instantiate(prefab) as GameObject;

		return go;
	}

	public static GameObject Instantiate( this ResourcesObject resourcesObject, Transform parent )
	{
		if( resourcesObject == null || resourcesObject.IsValid() == false )
			return null;
		
		var go = resourcesObject.Instantiate();
		// SetParent with false keeps the prefab's local transform values under the new parent.
		if( parent != null )
			go.transform.SetParent( parent, false );// 부모인지는 에셋에 따라 다르다!!!
		
		return go;
	}
}
