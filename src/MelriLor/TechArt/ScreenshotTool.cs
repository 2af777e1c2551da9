/*
 * Saves a screenshot of the game view when ShortcutKey is released, optionally at a larger size.
 * Listed objects are deactivated for the capture and reactivated afterwards. The output directory
 * is created on demand, and each file gets a timestamped name.
 */
using UnityEngine;
using System.Collections;
using System.IO;

namespace MelriLor.TechArt
{
    public class ScreenshotTool : MonoBehaviour
    {
        public GameObject[] ObjectsToHide;
        public string ScreenshotDir = @"E:\UnityScreenshots";
        public KeyCode ShortcutKey = KeyCode.F;
        /// <summary>
        /// Passed to CaptureScreenshot as the supersize factor: 2 saves the image at twice the
        /// screen width and height.
        /// </summary>
        public int SizeMultiplier = 1;

        void Update()
        {
            if (Input.GetKeyUp(ShortcutKey))
            {
                TakeScreenshot();
            }
        }

        void ShowObjects(GameObject[] gameObjects, bool hide)
        {
            if (gameObjects == null)
            {
                return;
            }
            
            foreach(var go in gameObjects)
            {
                // The flag goes straight to SetActive, so false deactivates the objects and true
                // reactivates them.
                go.SetActive(hide);
            }
        }

        void TakeScreenshot()
        {
            // Hide Relevant Objects
            ShowObjects(ObjectsToHide, false);
            
            string filepath = GenerateFilePath();
            // The capture is only requested here and is written at the end of the frame. That is
            // why the objects are reactivated later by a coroutine rather than right away.
            Application.CaptureScreenshot(filepath, SizeMultiplier);
            Debug.Log("Screenshot saved at " + filepath);
            StartCoroutine(ShowAfterCapture(ObjectsToHide));
        }

        private IEnumerator ShowAfterCapture(GameObject[] hidden)
        {
            // The capture happens at the end of the frame, so wait until the next frame.
            yield return new WaitForEndOfFrame();
            // The extra yield puts the reactivation one frame past the capture, so the hidden
            // objects do not appear in the image.
            yield return null;
            ShowObjects(hidden, true);
        }

        string GenerateFilePath()
        {
            if (!Directory.Exists(ScreenshotDir))
            {
                Directory.CreateDirectory(ScreenshotDir);
            }

            // The timestamp goes down to ten-thousandths of a second, which keeps names distinct
            // across rapid captures.
            string filepath = Path.Combine(ScreenshotDir, "screenshot_" + System.DateTime.Now.ToString("yyyyMMdd_HHmmssffff") + ".png");
            return filepath;
        }
    }
}
