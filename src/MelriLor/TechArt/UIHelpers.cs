/*
 * Builds small solid-colour textures for UI drawing. Each one is filled with a single colour and
 * set to repeat, so a 1×1 texture can tile across any rectangle.
 */
using UnityEngine;

namespace MelriLor.TechArt
{
    public class UIHelpers
    {       
        public static Texture2D CreateColourTexture(Color colour, int width = 1, int height = 1)
        {
            // One entry per pixel: width 4 and height 2 give 8 entries, all set to the same
            // colour.
            Color[] pixels = new Color[width * height];

            for (int i = 0; i < width * height; ++i)
            {
                pixels[i] = colour;
            }

            Texture2D texture = new Texture2D(width, height);
            texture.SetPixels(pixels);
            // Apply uploads the pixels set with SetPixels; without it the texture would not show
            // the new colour.
            texture.Apply();
            // Repeat wrapping lets the texture tile rather than stretch its edge pixels when drawn
            // over an area larger than itself.
            texture.wrapMode = TextureWrapMode.Repeat;

            return texture;
        }

        public static Texture2D CreateGreyTexture()
        {
            return CreateColourTexture(new Color(0.250f, 0.250f, 0.250f, 1.0f));
        }

        public static Texture2D CreateBlueTexture()
        {
            return CreateColourTexture(new Color(0.250f, 0.3f, 0.7f, 1.0f));
        }

        public static Texture2D CreateLightTexture()
        {
            return CreateColourTexture(new Color(0.95f, 0.95f, 0.95f, 1.0f));
        }
    }
}
