/*
 * Stores profiles as one XML file under the user's roaming application data folder and creates the
 * folder on demand. Serialize always writes to the default path and overwrites the file.
 * Deserialize reads any given path and returns null on any failure.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using System.Windows.Forms;

namespace ProfileManager {
  public class XMLUtils {
    private static string BASEPATH = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
    private static string COMPANY = "Northwind Labs";
    private static string EXEFOLDER = "Login Manager";
    private const string XMLFILE = "lyncProfiles.xml";
    /// <summary>
    /// Builds the path from the company and application folders plus lyncProfiles.xml and creates
    /// the directory first, so both reading and writing can rely on it.
    /// </summary>
    public static string GetDefaultPath() {
      string dir = Path.Combine(BASEPATH, COMPANY, EXEFOLDER);
      if (!Directory.Exists(dir)) {
        Directory.CreateDirectory(dir);
      }
      return Path.Combine(dir, XMLFILE);
    }
    public static bool Serialize(List<LyncProfileLib.LyncProfile> profiles) {
      XmlSerializer serializer = new XmlSerializer(typeof(List<LyncProfileLib.LyncProfile>));
      using (TextWriter writer = new StreamWriter(GetDefaultPath())) {
        serializer.Serialize(writer, profiles);
      }
      // Always true when it returns; write errors come out as exceptions instead.
      return true;
    }
    public static List<LyncProfileLib.LyncProfile> Deserialize(string path) {
      XmlSerializer serializer = new XmlSerializer(typeof(List<LyncProfileLib.LyncProfile>));
      try {
        using (TextReader reader = new StreamReader(path)) {
          return (List<LyncProfileLib.LyncProfile>)serializer.Deserialize(reader);
        }
      } catch (Exception) {
        return null;
      }
    }
  }
}
