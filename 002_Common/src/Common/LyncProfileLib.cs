/*
 * Loads and saves the list of sign-in profiles through XMLUtils and defines the profile record
 * that is written to and read back from XML.
 */
using System;
using System.Collections.Generic;
using log4net;

namespace ProfileManager {
  public class LyncProfileLib {
    public static List<LyncProfile> LoadProfiles() {
      var profiles = XMLUtils.Deserialize(XMLUtils.GetDefaultPath());
      // Deserialize returns null when the file is missing or unreadable, so callers get an empty
      // list instead.
      return profiles ?? new List<LyncProfile>();
    }
    public static bool SaveProfiles(List<LyncProfile> profiles) {
      return XMLUtils.Serialize(profiles);
    }
    [Serializable]
    public class LyncProfile {
      public string SipURI { get; set; }
      public string LoginName { get; set; }
      public string Password { get; set; }
      public string Description { get; set; }
      public string InternalServer { get; set; }
      public string ExternalServer { get; set; }
      public LyncProfile(string sipURI, string loginName, string password, string description, string internalServer, string externalServer) {
        SipURI = sipURI;
        LoginName = loginName;
        Password = password;
        Description = description;
        InternalServer = internalServer;
        ExternalServer = externalServer;
      }
      /// <summary>
      /// XmlSerializer needs this parameterless constructor to rebuild profiles on load, and
      /// GetCurrentLyncInfo starts from it too.
      /// </summary>
      public LyncProfile() {}
    }
  }
}
