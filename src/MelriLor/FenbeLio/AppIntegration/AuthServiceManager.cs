/*
 * Keeps the scene's list of authentication handlers and finds one by service name. It also turns
 * any handler's token invalidation into a manager-level event followed by a logout. Start
 * subscribes to every handler. Each invalidation raises AuthTokenInvalidated with the service
 * name, then logs out the current user when that service is the user's primary one.
 */
namespace MelriLor.FenbeLio.AppIntegration
{
    using Services;
    using System;
    using UnityEngine;

    public class AuthServiceManager : MonoBehaviour
    {
        public delegate void AuthServiceTokenInvalidated(string serviceName, string token);
        public event AuthServiceTokenInvalidated AuthTokenInvalidated;

        /// <summary>
        /// Handlers are matched by AuthServiceName. When names repeat, GetAuthService returns the
        /// first one in array order, or null when none matches.
        /// </summary>
        [SerializeField]
        AuthServiceHandler[] m_authServiceHandlers = new AuthServiceHandler[0];

        private static AuthServiceManager s_authServiceManager;

        public static AuthServiceManager Instance
        {
            get
            {
                if (s_authServiceManager == null)
                {
                    // The instance is found in the scene on first access, or created on a new
                    // GameObject when none exists, and then cached.
                    s_authServiceManager = FindObjectOfType<AuthServiceManager>();
                    if (s_authServiceManager == null)
                    {
                        GameObject go = new GameObject("FenbeLio Auth Service Manager");
                        s_authServiceManager = go.AddComponent<AuthServiceManager>();
                    }
                }

                return s_authServiceManager;
            }
        }

        public void Start()
        {
            foreach (var authService in m_authServiceHandlers)
            {
                // Each lambda captures its own handler, so the name it reports belongs to the
                // handler that raised the event.
                AuthServiceHandler handler = authService;
                handler.AuthTokenInvalidated += (string authToken) =>
                {
                    OnAuthInvalidated(handler.AuthServiceName, authToken);
                };
            }
        }

        public AuthServiceHandler GetAuthService(string serviceName)
        {
            return Array.Find(m_authServiceHandlers, (AuthServiceHandler authService) =>
            {
                return authService.AuthServiceName == serviceName;
            });
        }

        private void OnAuthInvalidated(string authServiceName, string authToken)
        {
            if (AuthTokenInvalidated != null)
            {
                AuthTokenInvalidated.Invoke(authServiceName, authToken);
            }

            UserService userService = CoreObjectManager.ServiceManager.GetService<UserService>();

            // Logout happens only when a user service and a current user exist and the user's
            // primary auth service type equals the invalidated service name.
            if (userService != null &&
                userService.CurrentUser != null &&
                userService.CurrentUser.PrimaryAuthService.Type == authServiceName)
            {
                userService.Logout();
            }
        }
    }
}
