/*
 * Holds a serializable resource path and counts it valid unless it equals string.Empty.
 */
using UnityEngine;
using System;
using MelriLor.Core;

[Serializable]
public class AssetObject
{
	public string ResourcePath;

	protected UnityEngine.Object m_loadedObject;

	public bool IsValid(){
		return ResourcePath != string.Empty;
	}
}
