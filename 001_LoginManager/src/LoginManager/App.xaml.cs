using System.Windows;

namespace GUI
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application 
    {
        /// <summary>
        /// Profile being edited; EditProfile changes this object in place.
        /// </summary>
        public ProfileManager.LyncProfileLib.LyncProfile profile { get; set; }
    }
}
