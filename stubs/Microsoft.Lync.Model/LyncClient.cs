// Stand-in for the Lync 2013 SDK (Microsoft.Lync.Model), which no registry serves and which drives the
// Lync client itself. It behaves as one Lync client running on this machine, with only what LyncUtils calls.
// On Windows, the SDK's Microsoft.Lync.Model.dll takes its place.
using System;
using System.Threading;

namespace Microsoft.Lync.Model {
  public enum ClientState { Initializing, SigningIn, SignedIn, SigningOut, SignedOut }
  public enum LyncClientConfigurationMode { Automatic, Manual }
  public class Contact {
    public string Uri { get; internal set; }
  }
  public class Self {
    public Contact Contact { get; internal set; }
  }
  public class SignInConfiguration {
    public LyncClientConfigurationMode Mode { get; set; }
    public string UserName { get; internal set; }
    public string InternalServerUrl { get; set; }
    public string ExternalServerUrl { get; set; }
  }
  public class LyncClient {
    private static readonly LyncClient Client = new LyncClient();
    /// <summary>
    /// This ignores sideBySide and never throws, unlike the SDK, which throws when no Lync client
    /// is running.
    /// </summary>
    public static LyncClient GetClient(bool sideBySide) {
      return Client;
    }
    public Self Self { get; } = new Self();
    public SignInConfiguration SignInConfiguration { get; } = new SignInConfiguration();
    // A test may set it, to stand for a client that is still starting.
    public ClientState State { get; set; } = ClientState.SignedOut;
    /// <summary>
    /// Any password signs in here; the real client checks it.
    /// </summary>
    public IAsyncResult BeginSignIn(string userUri, string domainAndUsername, string password, AsyncCallback callback, object state) {
      State = ClientState.SigningIn;
      return Run(delegate {
        Self.Contact = new Contact { Uri = "sip:" + userUri };
        SignInConfiguration.UserName = domainAndUsername;
        State = ClientState.SignedIn;
      }, callback, state);
    }
    public void EndSignIn(IAsyncResult asyncResult) {
      asyncResult.AsyncWaitHandle.WaitOne();
    }
    public IAsyncResult BeginSignOut(AsyncCallback callback, object state) {
      State = ClientState.SigningOut;
      return Run(delegate {
        Self.Contact = null;
        State = ClientState.SignedOut;
      }, callback, state);
    }
    public void EndSignOut(IAsyncResult asyncResult) {
      asyncResult.AsyncWaitHandle.WaitOne();
    }
    // Does the work on another thread, sets the result's wait handle, then calls the callback there, as the SDK does.
    private static IAsyncResult Run(Action work, AsyncCallback callback, object state) {
      AsyncResult result = new AsyncResult(state);
      new Thread(delegate () {
        work();
        result.Complete();
        if (callback != null)
          callback(result);
      }) { IsBackground = true }.Start();
      return result;
    }
    private class AsyncResult : IAsyncResult {
      private readonly ManualResetEvent _done = new ManualResetEvent(false);
      public AsyncResult(object state) {
        AsyncState = state;
      }
      public object AsyncState { get; }
      public WaitHandle AsyncWaitHandle { get { return _done; } }
      public bool CompletedSynchronously { get { return false; } }
      public bool IsCompleted { get; private set; }
      public void Complete() {
        IsCompleted = true;
        _done.Set();
      }
    }
  }
}
