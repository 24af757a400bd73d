/*
 * Drives LyncUtils' profile switch against the Lync client: signing in with or without fixed
 * servers, reading back the signed-in profile, and giving up after failed tries. LoginLync reports
 * each outcome in a message box, which CloseMessageBox finds, closes and reads. GetClient returns
 * one static instance, so sign-in state carries over from one test to the next.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Lync.Model;
using ProfileManager;
using Xunit;
using LyncProfile = ProfileManager.LyncProfileLib.LyncProfile;

namespace Common.Tests {
  // Runs LyncUtils against the Lync client stand-in (stubs/Microsoft.Lync.Model) and libuser32.so, under Xvfb.
  public class LyncUtilsTests {
    private readonly LyncClient client = LyncClient.GetClient(false);

    [Fact]
    public void CurrentInfoIsUnavailableUntilASwitchSignsInWithBothServers() {
      // Signs out first so the test starts from a known state; EndSignOut blocks until the
      // sign-out thread is done.
      client.EndSignOut(client.BeginSignOut(null, null));
      Assert.Equal("Unavailable", new LyncUtils().GetCurrentLyncInfo().SipURI);

      LyncProfile profile = new LyncProfile("alice@contoso.com", @"CONTOSO\alice", Encryptor.Encrypt("pw"), "Work",
          "lyncpool.contoso.com", "edge.contoso.com");
      new LyncUtils().LoginLync(profile);
      // The message names the login name, not the SIP URI.
      Assert.Equal(@"User is signed in: CONTOSO\alice", CloseMessageBox());
      // Both servers are given, so the switch sets manual configuration with them.
      Assert.Equal(LyncClientConfigurationMode.Manual, client.SignInConfiguration.Mode);
      LyncProfile current = new LyncUtils().GetCurrentLyncInfo();
      Assert.Equal(new[] { "alice@contoso.com", @"CONTOSO\alice", "lyncpool.contoso.com", "edge.contoso.com" },
          new[] { current.SipURI, current.LoginName, current.InternalServer, current.ExternalServer });
    }

    [Fact]
    public void SwitchSignsOutTheSignedInUserAndDiscoversServersWithoutInternalServer() {
      new LyncUtils().LoginLync(new LyncProfile("alice@contoso.com", @"CONTOSO\alice", Encryptor.Encrypt("pw"), "Work",
          "lyncpool.contoso.com", "edge.contoso.com"));
      CloseMessageBox();
      Assert.Equal(ClientState.SignedIn, client.State);

      // Both servers are empty, so the switch has to sign alice out and leave the configuration
      // automatic.
      new LyncUtils().LoginLync(new LyncProfile("bob@fabrikam.com", "bob@fabrikam.com", Encryptor.Encrypt("pw2"), "Fabrikam", "", ""));
      Assert.Equal("User is signed in: bob@fabrikam.com", CloseMessageBox());
      Assert.Equal(LyncClientConfigurationMode.Automatic, client.SignInConfiguration.Mode);
      Assert.Equal("bob@fabrikam.com", new LyncUtils().GetCurrentLyncInfo().SipURI);
    }

    [Fact]
    public void SwitchGivesUpAfterThreeTries() {
      client.State = ClientState.Initializing;
      // A client stuck initializing must not hang LoginLync, which has to return within ten
      // seconds; it runs on a worker thread so that a hang fails the test instead of blocking it.
      Assert.True(Task.Run(() => new LyncUtils().LoginLync(new LyncProfile())).Wait(10000));
      client.State = ClientState.SignedOut;

      // A password that doesn't decrypt fails the sign-in; the client can't be restarted, as no PathToClient is set here.
      Task switching = Task.Run(() => new LyncUtils().LoginLync(new LyncProfile("carol@contoso.com", "carol", "secret", "Bad", "", "")));
      // One failure box for each try, three in all, before LoginLync returns.
      for (int i = 0; i < 3; i++)
        Assert.StartsWith("Exception in ", CloseMessageBox());
      Assert.True(switching.Wait(10000));
      Assert.Equal(ClientState.SignedOut, client.State);
    }

    // Waits for a message box that LoginLync shows, closes it and gives its text.
    private static string CloseMessageBox() {
      // Polls up to 100 times at 100 ms, about ten seconds.
      for (int i = 0; i < 100; i++) {
        foreach (Form form in Application.OpenForms) {
          // A form counts as a message box if its type has a non-public msgbox_text field; Close
          // runs on the form's own thread, and the field is read after the form closes.
          FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
          if (text != null) {
            form.Invoke(new Action(form.Close));
            return (string)text.GetValue(form);
          }
        }
        Thread.Sleep(100);
      }
      throw new TimeoutException("No message box was shown.");
    }
  }
}
