/*
 * Checks that profiles written by SaveProfiles come back from LoadProfiles, and that
 * XMLUtils.Deserialize reads a serialized profile list but gives null for other XML. The first
 * test uses the real default profiles file, so it keeps whatever is there and puts it back
 * afterwards.
 */
using System.Collections.Generic;
using System.IO;
using ProfileManager;
using Xunit;
using LyncProfile = ProfileManager.LyncProfileLib.LyncProfile;

namespace Common.Tests {
  public class ProfileTests {
    [Fact]
    public void SavedProfilesLoadBackAtStart() {
      string path = XMLUtils.GetDefaultPath();
      // null marks that no file existed, so the finally block deletes the file instead of
      // restoring it.
      string kept = File.Exists(path) ? File.ReadAllText(path) : null;
      try {
        File.Delete(path);
        // With no file, loading gives an empty list rather than failing.
        Assert.Empty(LyncProfileLib.LoadProfiles());

        LyncProfile saved = new LyncProfile("alice@contoso.com", @"CONTOSO\alice", Encryptor.Encrypt("pw1"), "Work",
            "lyncpool.contoso.com", "edge.contoso.com");
        Assert.True(LyncProfileLib.SaveProfiles(new List<LyncProfile> { saved }));
        LyncProfile loaded = Assert.Single(LyncProfileLib.LoadProfiles());
        Assert.Equal(new[] { saved.SipURI, saved.LoginName, saved.Description, saved.InternalServer, saved.ExternalServer },
            new[] { loaded.SipURI, loaded.LoginName, loaded.Description, loaded.InternalServer, loaded.ExternalServer });
        // The password is checked by decrypting it back, not by comparing the stored text.
        Assert.Equal("pw1", Encryptor.Decrypt(loaded.Password));
      } finally {
        if (kept != null)
          File.WriteAllText(path, kept);
        else
          File.Delete(path);
      }
    }

    [Fact]
    public void ImportReadsAProfileListAndNothingFromOtherFiles() {
      string file = Path.GetTempFileName();
      try {
        // The layout XmlSerializer uses for a list of LyncProfile; the second entry has no servers
        // and no password, and it still loads.
        File.WriteAllText(file, @"<?xml version=""1.0"" encoding=""utf-8""?>
<ArrayOfLyncProfile xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"">
  <LyncProfile><SipURI>bob@fabrikam.com</SipURI><LoginName>FABRIKAM\bob</LoginName><Description>Fabrikam</Description>
    <InternalServer>pool.fabrikam.com</InternalServer><ExternalServer>edge.fabrikam.com</ExternalServer></LyncProfile>
  <LyncProfile><SipURI>carol@contoso.com</SipURI><LoginName>carol@contoso.com</LoginName><Description>Contoso</Description></LyncProfile>
</ArrayOfLyncProfile>");
        List<LyncProfile> profiles = XMLUtils.Deserialize(file);
        Assert.Equal(new[] { "bob@fabrikam.com", "carol@contoso.com" }, profiles.ConvertAll(p => p.SipURI));
        Assert.Equal(@"FABRIKAM\bob", profiles[0].LoginName);
        Assert.Equal("edge.fabrikam.com", profiles[0].ExternalServer);

        File.WriteAllText(file, "<configuration><appSettings/></configuration>");
        // A file with another root element yields null, not an exception.
        Assert.Null(XMLUtils.Deserialize(file));
      } finally {
        File.Delete(file);
      }
    }
  }
}
