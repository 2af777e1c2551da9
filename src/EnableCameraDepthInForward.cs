/*
 * Turns on a depth texture for the camera at Start when none is set. A depth mode that is already
 * set is left untouched.
 */
using UnityEngine;
using UnityEngine.Rendering;

[RequireComponent(typeof(Camera))]
public class EnableCameraDepthInForward : MonoBehaviour
{
    private void Start()
    {
        Set();
    }
    private void Set()
    {
        if (GetComponent<Camera>().depthTextureMode == DepthTextureMode.None) GetComponent<Camera>().depthTextureMode = DepthTextureMode.Depth;
    }
}
