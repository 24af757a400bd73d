/*
 * Reads the running Lync client's sign-in settings and signs the client in with a stored profile.
 * Each public call first attaches to the running client through GetLyncClient, which records a
 * message in ErrorString when it fails. LoginLync sets the server mode, brings the client window
 * forward, signs out any active session, then begins an asynchronous sign-in. It makes at most
 * three attempts and relaunches the client whenever a step throws.
 */
using System;
using Microsoft.Lync.Model;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Diagnostics;
using System.Configuration;
using Microsoft.Win32;
using System.Threading;
using log4net;

namespace ProfileManager {
  public class LyncUtils {
    [DllImport("user32.dll")]
    private static extern bool SetForegroundWindow(IntPtr hWnd);
    [DllImport("user32.dll")]
    private static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);
    [DllImport("user32.dll", SetLastError = true)]
    public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
    private LyncClient _lyncClient;
    private const int LyncTimeout = 5000;
    private const string Unavailable = "Unavailable";
    /// <summary>
    /// Any exception is swallowed and reported only through the false return and ErrorString,
    /// leaving _lyncClient as it was.
    /// </summary>
    private bool GetLyncClient() {
      try {
        _lyncClient = LyncClient.GetClient(false);
        return true;
      } catch {
        ErrorString = "Error connecting to the Lync Client";
        return false;
      }
    }
    public LyncProfileLib.LyncProfile GetCurrentLyncInfo() {
      bool lyncOk = GetLyncClient();
      LyncProfileLib.LyncProfile ret = new LyncProfileLib.LyncProfile();
      if (lyncOk) {
        ret.SipURI = _lyncClient.Self.Contact != null ? _lyncClient.Self.Contact.Uri.Replace("sip:", string.Empty) : Unavailable;
        ret.LoginName = _lyncClient.SignInConfiguration.UserName;
        ret.InternalServer = _lyncClient.SignInConfiguration.InternalServerUrl;
        ret.ExternalServer = _lyncClient.SignInConfiguration.ExternalServerUrl;
      } else {
        // Every server and name field carries the error text, while Password and Description stay
        // null.
        ret.SipURI = ErrorString;
        ret.LoginName = ErrorString;
        ret.InternalServer = ErrorString;
        ret.ExternalServer = ErrorString;
      }
      return ret;
    }
    public void LoginLync(LyncProfileLib.LyncProfile profile) {
      int retries = 0;
      IntPtr ptrWind;
      if (GetLyncClient()) {
        while (retries < 3) {     //wrapped in a try/catch for strange errors at times.  
          try {
            // Manual mode is set only when both servers are given. With only an internal server,
            // the current mode and URLs stay unchanged. An empty internal server switches to
            // automatic discovery.
            if (!string.IsNullOrEmpty(profile.InternalServer)) {
              if (!string.IsNullOrEmpty(profile.ExternalServer)) {
                _lyncClient.SignInConfiguration.Mode = LyncClientConfigurationMode.Manual;
                _lyncClient.SignInConfiguration.InternalServerUrl = profile.InternalServer;
                _lyncClient.SignInConfiguration.ExternalServerUrl = profile.ExternalServer;
              }
            } else {
              // Automatic discovery.
              _lyncClient.SignInConfiguration.Mode = LyncClientConfigurationMode.Automatic;
            }
            ptrWind = FindWindow("CommunicatorMainWindowClass", null);
            // The value 1 asks Win32 to show the window normally before it is brought to the
            // foreground.
            ShowWindowAsync(ptrWind, 1);
            SetForegroundWindow(ptrWind);
            // An active or pending session is signed out first, waiting for completion, then a
            // one-second pause follows.
            if (_lyncClient.State == ClientState.SigningIn || _lyncClient.State == ClientState.SignedIn) {
              SignOut();
              Thread.Sleep(1000);
            }
            // Sign-in begins only from a signing-out or signed-out state. Any other state counts
            // as a failed attempt and loops again.
            if (_lyncClient.State == ClientState.SigningOut || _lyncClient.State == ClientState.SignedOut) {
              _lyncClient.BeginSignIn(profile.SipURI, profile.LoginName, Encryptor.Decrypt(profile.Password),
                  delegate (IAsyncResult ar) {
                    try {
                      _lyncClient.EndSignIn(ar);
                      MessageBox.Show("User is signed in: " + profile.LoginName);
                    } catch (Exception ex) {
                      MessageBox.Show("exception on endsignin: " + ex.Message);
                    }
                  }, null);
              // Leaves the loop once sign-in has begun; the result is shown later by the
              // callback's message box.
              break;
            }
            retries++;
          } catch (Exception) {
            // Relaunches and reattaches to the client before the next attempt.
            LaunchClient();
            GetLyncClient();
            retries++;
          }
        }
      }
    }
    private void SignOut() {
      try {
        // Blocks the calling thread until the sign-out finishes; SignOutCallback ends the
        // operation.
        _lyncClient.BeginSignOut(SignOutCallback, _lyncClient).AsyncWaitHandle.WaitOne();
      } catch (Exception ex) {
        MessageBox.Show("BeginSignout caught: " + ex);
      }
    }
    private static void LaunchClient() {
      Process proc = new Process();
      proc.StartInfo.FileName = ConfigurationManager.AppSettings["PathToClient"];
      try {
        proc.Start();
      } catch (Exception ex) {
        MessageBox.Show("Exception in " + ex.TargetSite.Name + Environment.NewLine + ex.StackTrace);
        return;
      }
      // Polls every 500 ms until the registry value UpAndRunning equals 2. A missing Communicator
      // key or value reads as 0, so the loop keeps waiting.
      while (int.Parse(Registry.CurrentUser.OpenSubKey("Software").OpenSubKey("IM Providers")?.OpenSubKey("Communicator")?.GetValue("UpAndRunning", 0).ToString() ?? "0") != 2)
        Thread.Sleep(500);
    }
    private void SignOutCallback(IAsyncResult ar) {
      if (ar.IsCompleted)
        _lyncClient.EndSignOut(ar);
    }
    private static void SignInCallback(IAsyncResult result) {
      try {
        if (result.IsCompleted)
          result.AsyncWaitHandle.WaitOne(LyncTimeout);
      } catch (Exception ex) {
        MessageBox.Show("SignInCallback caught: " + ex);
      }
    }
    /// <summary>
    /// Empty until GetLyncClient fails; GetCurrentLyncInfo copies it into the returned profile.
    /// </summary>
    private string ErrorString = "";
  }
}
