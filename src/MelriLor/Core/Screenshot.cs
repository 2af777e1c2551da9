/*
 * Captures part of the screen into a new texture and hands it to a callback: GetScreenShot starts
 * a coroutine that waits for the end of the frame, turns the 0 to 1 rectangle into pixels,
 * optionally trims it around its centre to an aspect ratio, then reads the pixels.
 */
using System.Collections;
using MelriLor.Core;
using UnityEngine;

namespace MelriLor.Core
{
    public class Screenshot : Singleton<Screenshot>
    {
        public delegate void Callback(Texture2D image);

        public void GetScreenShot(Rect screenshotAreaZeroToOne, float constrainAspectRatio, Callback callback)
        {
            StartCoroutine(CaptureScreenShot(screenshotAreaZeroToOne, constrainAspectRatio, callback));
        }

        private IEnumerator CaptureScreenShot(Rect screenshotAreaZeroToOne, float constrainAspectRatio, Callback callback)
        {
            // ReadPixels copies from the rendered frame, so waiting for the end of the frame makes
            // sure rendering has finished before the copy.
            yield return new WaitForEndOfFrame();

            // NOTE: start and length in coordinates relative to image size, height and width in pixel numbers of screen.
            var textureArea = new Rect(Screen.width * screenshotAreaZeroToOne.xMin, Screen.height * screenshotAreaZeroToOne.yMin,
                Screen.width * screenshotAreaZeroToOne.xMax, Screen.height * screenshotAreaZeroToOne.yMax);
            // Here the Rect's width and height hold the right and bottom edges rather than sizes,
            // so size is edge minus start; for example, an area of (0.25, 0, 0.5, 1) on 800x600
            // gives x 200 and width 600, so 400 pixels wide.
            var textureWidth = textureArea.width - textureArea.x;
            var textureHeight = textureArea.height - textureArea.y;

            if (constrainAspectRatio > 0)
            {
                var textureArea_aspect = textureWidth / textureHeight;
                // A target wider than the area crops the height: with 400x600 and ratio 1 the
                // aspect is about 0.67, so the height becomes 400, y moves by 100 to keep it
                // centred, and height stores the end edge 500.
                if (constrainAspectRatio > textureArea_aspect)
                {
                    var newHeight = textureWidth / constrainAspectRatio;
                    textureArea.y += (textureHeight - newHeight) * .5f;
                    textureArea.height = textureArea.y + newHeight;
                    Debug.Log(string.Format("Constrain ratio from {0} to {1} : height {2} to {3}",
                        textureArea_aspect, constrainAspectRatio, textureHeight, newHeight));
                    textureHeight = newHeight;
                }
                else if (constrainAspectRatio < textureArea_aspect)
                {
                    var newWidth = textureHeight * constrainAspectRatio;
                    textureArea.x += (textureWidth - newWidth) * .5f;
                    textureArea.width = textureArea.x + newWidth;
                    Debug.Log(string.Format("Constrain ratio from {0} to {1} : width {2} to {3}",
                        textureArea_aspect, constrainAspectRatio, textureWidth, newWidth));
                    textureWidth = newWidth;
                }
            }

            Debug.Log(string.Format("DoScreenShot captures pixels... x: {0} to {1}, y: {2} to {3}\n -> Texture size is {4} by {5}",
                textureArea.x, textureArea.width, textureArea.y, textureArea.height, textureWidth, textureHeight));
            var img = new Texture2D((int)textureWidth, (int)textureHeight, TextureFormat.RGB24, false);
            img.ReadPixels(new Rect(textureArea.x, textureArea.y, textureWidth, textureHeight), 0, 0);
            img.Apply();

            if (callback != null)
            {
                callback(img);
            }
        }
    }
}
