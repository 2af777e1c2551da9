using UnityEngine;

public class UVScrollEffect : MonoBehaviour
{
    public float scrollSpeed = 0.5f;
    Renderer m_renderer;
    // Use this for initialization
    void Start()
    {
        m_renderer = GetComponent<Renderer>();
    }

    // Update is called once per frame
    void Update()
    {
        // Offset grows without bound with Time.time; the texture needs repeat wrapping to keep
        // scrolling.
        float offset = Time.time * scrollSpeed;
        // Renderer.material gives a per-object material instance, so scrolling does not affect
        // other users of the shared material.
        m_renderer.material.SetTextureOffset("_MainTex", new Vector2(offset, 0));
    }
}
