/*
 * Shows a persistent alert when a request fails for an outdated app, and opens the configured URL
 * when its button is pressed. FenbeLioManager registers HandleUpgradeError for the OldAppVersion
 * error.
 */
namespace MelriLor.FenbeLio.AppIntegration
{
    using Core;
    using UnityEngine;

    public class ForceUpgradeHandler : MonoBehaviour
    {
        [SerializeField]
        string m_title;

        [SerializeField]
        string m_body;

        [SerializeField]
        string m_button;

        [SerializeField]
        string m_url;

        AlertView m_alertView;

        public virtual string Title { get { return m_title; } set { m_title = value; } }
        public virtual string Body { get { return m_body; } set { m_body = value; } }
        public virtual string Button { get { return m_button; } set { m_button = value; } }
        public virtual string URL { get { return m_url; } set { m_url = value; } }

        public virtual void HandleUpgradeError(Request request)
        {
            // The alert view is created and subscribed once, so repeated errors reuse it without
            // adding extra button handlers.
            if (m_alertView == null)
            {
                m_alertView = new AlertView(gameObject);
                m_alertView.ButtonPressed += OnButtonPressed;
            }

            // While the alert is visible, further errors do not show it again.
            if (!m_alertView.IsVisible())
            {
                m_alertView.ShowAlways(Title, Body, Button);
            }
        }

        private void OnButtonPressed(int obj)
        {
            // Every button index opens the same URL.
            UnityEngine.Application.OpenURL(URL);
        }
    }
}
