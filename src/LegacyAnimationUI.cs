using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This component supports animating properties that are currently Not Supported by the Animation Module. This is used by Uguis to get around certain limitations with how the mesh gets updated
/// </summary>
[RequireComponent(typeof(Graphic))]
public class LegacyAnimationUI : MonoBehaviour
{
    // state for catchin changes
    private Color m_colour;
    /// <summary>
    /// Last seen values; when one differs, the mesh is rebuilt.
    /// </summary>
    private float m_fillAmount;
    private Rect m_uvrect;

    private Graphic Graphic
    {
        get;
        set;
    }

    private Text Text
    {
        get;
        set;
    }

    private Image Image
    {
        get;
        set;
    }

    private RawImage RawImage
    {
        get;
        set;
    }

    private void Awake()
    {
        // Only set up under an Animation; otherwise Graphic stays null and LateUpdate does
        // nothing.
        if (GetComponentInParent<Animation>())
        {
            Graphic = GetComponent<Graphic>();
            Text = Graphic as Text;
            Image = Graphic as Image;
            RawImage = Graphic as RawImage;
        }
    }

    /// <summary>
    /// Runs in LateUpdate so the values written by the animation this frame are compared.
    /// </summary>
    private void LateUpdate()
    {
        bool materialDirty = false;
        bool verticesDirty = false;

        if (Graphic != null)
        {
            CheckGraphicProperties(ref materialDirty, ref verticesDirty);

            // Only one subtype check runs, matching the concrete Graphic.
            if (Text != null)
            {
                CheckTextProperties(ref materialDirty, ref verticesDirty);
            }
            else if (Image != null)
            {
                CheckImageProperties(ref materialDirty, ref verticesDirty);
            }
            else if (RawImage != null)
            {
                CheckRawImageProperties(ref materialDirty, ref verticesDirty);
            }

            if (materialDirty)
            {
                Graphic.SetMaterialDirty();
            }

            if (verticesDirty)
            {
                Graphic.SetVerticesDirty();
            }
        }
    }

    private void CheckGraphicProperties(ref bool materialDirty, ref bool verticesDirty)
    {
        if (Graphic.color != m_colour)
        {
            m_colour = Graphic.color;
            // the colour of the mesh is stored in the mesh itself, so need to trigger a mesh update
            verticesDirty = true;
        }
    }

    private void CheckTextProperties(ref bool materialDirty, ref bool verticesDirty)
    {
    }

    private void CheckImageProperties(ref bool materialDirty, ref bool verticesDirty)
    {
        // Exact float comparison; any change, however small, rebuilds the mesh.
        if (Image.fillAmount != m_fillAmount)
        {
            m_fillAmount = Image.fillAmount;
            // uv's are stored in the mesh for the current image sprite, so a mesh update is needed
            verticesDirty = true;
        }
    }

    private void CheckRawImageProperties(ref bool materialDirty, ref bool verticesDirty)
    {
        if (RawImage.uvRect != m_uvrect)
        {
            m_uvrect = RawImage.uvRect;
            // uv's are stored in the mesh directly, so need to trigger a mesh update
            verticesDirty = true;
        }
    }
}
