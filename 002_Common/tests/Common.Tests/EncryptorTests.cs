/*
 * Checks that a stored password doesn't show its clear text yet decrypts back, and that an empty
 * or default profile password decrypts to an empty string.
 */
using ProfileManager;
using Xunit;

namespace Common.Tests {
  public class EncryptorTests {
    [Fact]
    public void StoredPasswordHidesThePasswordAndDecryptsBack() {
      string stored = Encryptor.Encrypt("S3cret pass");
      Assert.DoesNotContain("S3cret", stored);
      Assert.Equal("S3cret pass", Encryptor.Decrypt(stored));
    }

    [Fact]
    public void NewProfileWithoutPasswordDecryptsToEmpty() {
      Assert.Equal(string.Empty, Encryptor.Decrypt(new ProfileManager.LyncProfileLib.LyncProfile().Password));
      Assert.Equal(string.Empty, Encryptor.Decrypt(string.Empty));
    }
  }
}
