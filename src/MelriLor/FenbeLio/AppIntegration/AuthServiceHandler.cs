/*
 * Base for authentication components. Subclasses report results through the Authenticated callback
 * and call InvokeAuthInvalidated to raise AuthTokenInvalidated, which AuthServiceManager tags with
 * the service name.
 */
namespace MelriLor.FenbeLio.AppIntegration
{
    using System;
    using UnityEngine;

    public abstract class AuthServiceHandler : MonoBehaviour
    {
        public delegate void Authenticated(bool successful, string token);

        public event Action<string> AuthTokenInvalidated;
        public abstract string AuthServiceName { get; }

        public abstract void AuthenticateUser(bool presentUi, Authenticated onAuth);

        /// <summary>
        /// Subclasses call this to raise the event; with no subscribers nothing happens.
        /// </summary>
        protected void InvokeAuthInvalidated(string token)
        {
            if (AuthTokenInvalidated != null)
            {
                AuthTokenInvalidated.Invoke(token);
            }
        }
    }
}
