/*
 * Holds inspector-set low-spec data for a character rig: a resource path, texture and shadow asset
 * references, and a hidden low-spec flag.
 */
using UnityEngine;

public class CharacterRigLowSpecAssetGenerator : MonoBehaviour
{
    /// <summary>
    /// Should start with Assets/Resources/
    /// </summary>
    [Tooltip("Should start with Assets/Resources/")]
    public string LowSpecAssetPath;

    public AssetObject[] LowSpecTextures;
    public AssetObject LowSpecShadow;

    [HideInInspector]
    public bool IsLowSpec = false;
   
}
