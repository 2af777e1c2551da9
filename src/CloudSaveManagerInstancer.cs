/*
 * On Awake, adds the Android cloud save component to this object and initialises it with this
 * instancer.
 */
using UnityEngine;

public class CloudSaveManagerInstancer : MonoBehaviour
{
    private void Awake()
    {
        var cloudSaveManager = gameObject.AddComponent<CloudSaveManager_Android>();

        cloudSaveManager.Initialise(this);
    }
}
