using MelriLor.Core;
using MelriLor.FenbeLio;
using MelriLor.FenbeLio.Services;
using UnityEngine;

// ----------------------------------------------------------------------------
// This is a simple class that demonstrates using the FenbeLio wrapper inside our
// game
// ----------------------------------------------------------------------------
public class TIRPCubedDemo : MonoBehaviour
{
    public void OnGUI()
    {
        GUILayout.BeginVertical();
        if(GUILayout.Button("Login to FenbeLio"))
        {
            // Logs in with a null argument.
            TIRPCubedManager.Instance.LoginToFenbeLio(null);
        }

        if(GUILayout.Button("Register for Push Notes"))
        {
            TIRPCubedManager.Instance.RegisterForPushNotifications();
        }

        // Shows the live connection state on every GUI pass.
        GUILayout.Label("Connected to FenbeLio: " + (CoreObjectManager.ServerConnection.IsReady? "Yes" : "No"));

        // Once we've talked to the FenbeLio service, or at least logged in, we
        // can start to talk to our services and get our user id etc.
        UserService userService = CoreObjectManager.ServiceManager.GetService<UserService>();
        // The user id only exists after login, so the label is skipped until both the service and
        // user are present.
        if(userService != null && userService.CurrentUser != null)
        {
            GUILayout.Label("Current User ID: " + userService.CurrentUser.FenbeLioID);
        }
        
        GUILayout.EndVertical();
    }
}
