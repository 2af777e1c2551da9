/*
 * Test scene script that registers the device for push and shows the token or the registration
 * error in UI text located by hierarchy path.
 */
namespace MelriLor.Notifications.Tests
{
    using UnityEngine;
    using UnityEngine.UI;

    public class PushNotificationTest : MonoBehaviour
    {
        private Text m_pushTokenText;
        private Text m_error;

        private void Awake()
        {
            // GameObject.Find returns null when a path is absent, so these paths must match the
            // scene hierarchy.
            m_pushTokenText = GameObject.Find("Camera/Canvas/Panel/PushToken/Text").GetComponent<Text>();
            m_error = GameObject.Find("Camera/Canvas/Panel/Error").GetComponent<Text>();
        }

        private void Start()
        {
            PushNotifications notifications = PushNotifications.Instance;
            // Handlers are attached before RegisterDevice, so a result reported straight away
            // still reaches them.
            notifications.DeviceRegistered += OnDeviceRegistered;
            notifications.DeviceRegistrationError += OnDeviceRegistrationError;
            notifications.RegisterDevice();
        }

        private void OnDeviceRegistered(string token)
        {
            Debug.Log("DEVICE REG: " + token);
            m_pushTokenText.text = token;
            Debug.Log("DEVICE REG2: " + m_pushTokenText.text);

            // PushNotifications stores the token before raising the event, so a mismatch here
            // means a different token is stored.
            if(token != PushNotifications.Instance.PushToken)
            {
                m_error.text = "Error: Push token received doesn't match the token that can be retreived";
            }
        }

        private void OnDeviceRegistrationError(string error)
        {
            m_error.text = error;
        }

        private void Update()
        {
        }
    }
}
