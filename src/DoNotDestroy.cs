/*
 * Keeps its GameObject alive across scene loads, starting from its first Start.
 */
using UnityEngine;

public class DoNotDestroy : MonoBehaviour
{
    void Start()
    {
        DontDestroyOnLoad(gameObject);
    }

    void Update()
    {
    }
}
