/*
 * Base for pools that keep one static Instance per subclass and create copies of templates under
 * Container. A second instance logs an error but stays alive and does not replace Instance.
 */
using UnityEngine;
using MelriLor.Core;

public abstract class VisualsPool<T> : MonoBehaviour where T : VisualsPool<T>
{
    public static T Instance { get; private set; }

    public Transform Container;

    protected virtual void Awake()
    {
        if (Instance == null)
        {
            Instance = this as T;
        }
        else
        {
            Log.Error("An instance of " + typeof(T) +" already exists");
        }
    }

    protected GameObject InstantiateTemplate(GameObject template)
    {
        GameObject newObj = Instantiate(template) as GameObject;
        // New copies are parented to Container, keeping their world transform.
        newObj.transform.SetParent(Container);

        return newObj;
    }
}
