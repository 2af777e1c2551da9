/*
 * Authentication handler named "guid" that at once reports success with the fixed token "0" and
 * ignores presentUi.
 */
namespace MelriLor.FenbeLio.AppIntegration
{
    public class GUIDAuthHandler : AuthServiceHandler
    {
        public override string AuthServiceName { get { return "guid"; } }

        public override void AuthenticateUser(bool presentUi, Authenticated onAuth)
        {
            onAuth.Invoke(true, "0");
        }
    }
}
