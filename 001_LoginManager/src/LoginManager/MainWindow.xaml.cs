/*
 * Shows a list of login profiles loaded from LyncProfileLib, along with the client's current
 * connection, and lets the user add, edit, delete, import, save and switch profiles. Editing
 * passes the chosen profile to EditProfile through App.profile, then updateGrid either redraws the
 * edited item or appends the new one. Additions, deletions and imports exist only in the list view
 * until Save writes GetProfiles() back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ProfileManager;
using LyncProfile = ProfileManager.LyncProfileLib.LyncProfile;

namespace GUI
{
    public partial class MainWindow : Window
    {
        readonly App pf = Application.Current as App;

        private readonly string BuildNumber = new StringBuilder("Build: ").Append(Assembly
            .GetExecutingAssembly().GetName().Version.ToString()).ToString();

        public MainWindow()
        {
            InitializeComponent();
            lvProfiles.ItemsSource = ProfileManager.LyncProfileLib.LoadProfiles();
            CurrentLyncInfo();
        }

        private void btnImport_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string fileName = dialog.FileName;

                List<LyncProfile> profiles = XMLUtils.Deserialize(fileName);
                List<LyncProfile> current = GetProfiles();

                if (profiles != null)
                {
                    // Current items come first, then the imported ones, with no duplicate check,
                    // so importing the same file twice lists its profiles twice. The new list
                    // replaces ItemsSource and is not persisted until Save.
                    List<LyncProfile> allProfiles = current.Concat(profiles).ToList();
                    lvProfiles.ItemsSource = allProfiles;
                    MessageBox.Show("Import Complete.", "Profile Import");


                }
                else
                    MessageBox.Show("No profiles found to import.", "Profile Import");
            }
        }

        private List<LyncProfile> GetProfiles() 
        {
            List<LyncProfile> profiles = new List<LyncProfile>();
            // Copies whatever the list view shows now, including imports, edits and deletions,
            // into a fresh list; the foreach cast throws if an item isn't a LyncProfile.
            foreach(LyncProfile profile in lvProfiles.Items)
            {
                profiles.Add(profile);
            }
            return profiles;
        }

        private void editProfile()
        {
            EditProfile editProfile = new EditProfile();
            editProfile.ShowDialog();

            // Runs after the modal dialog closes, whether it saved or was just closed.
            updateGrid();
        }

        public void CurrentLyncInfo()
        {
            lblBuild.Content        = BuildNumber;
            // Both assembly attributes must be present; a missing one makes GetCustomAttribute
            // return null and the property read throws.
            string company          = ((AssemblyCompanyAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(),
                typeof(AssemblyCompanyAttribute), false)).Company;
            string copyright        = ((AssemblyCopyrightAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(),
                typeof(AssemblyCopyrightAttribute), false)).Copyright;
            lblCopyright.Content    = (company + " " + copyright);

            LyncUtils lyncUtils     = new LyncUtils();
            LyncProfile profile     = lyncUtils.GetCurrentLyncInfo();
            lblCurSIP.Content       = profile.SipURI;
            lblCurLogin.Content     = profile.LoginName;
            lblCurInternal.Content  = profile.InternalServer;
            lblCurExternal.Content  = profile.ExternalServer;
        }

        private void Save()
        {
            MessageBoxResult result = MessageBox.Show("Do you want to save the profiles?", "Confirm", MessageBoxButton.YesNo);
            // Nothing is written when the user answers No.
            if(result == MessageBoxResult.Yes)
                ProfileManager.LyncProfileLib.SaveProfiles(GetProfiles());
        }

        private void updateGrid()
        {
            var view = lvProfiles.Items as IEditableCollectionViewAddNewItem;
            // Nothing is refreshed or added while the shared profile's SIP URI is blank.
            if (!string.IsNullOrWhiteSpace(pf.profile.SipURI))
            {
                // A selection means the dialog edited the selected object in place, so only a
                // redraw is needed.
                if (lvProfiles.SelectedItem != null)
                {
                    lvProfiles.SelectedItem = pf.profile;
                    lvProfiles.Items.Refresh();
                }
                else
                {
                    if (view.CanAddNewItem)
                    {
                        // AddNewItem inserts this exact object and CommitNew completes the pending
                        // addition; if the view can't add, the profile is silently left out.
                        view.AddNewItem(pf.profile);
                        view.CommitNew();
                    }
                }
            }
        }

        private void lvProfiles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            bool enable = true;
            if (lvProfiles.SelectedItem == null)
                enable = false;

            BtnEdit.IsEnabled = enable;
            BtnDelete.IsEnabled = enable;
            BtnSwitch.IsEnabled = enable;
        }

        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the selection sends the result down updateGrid's add branch instead of its
            // refresh branch.
            lvProfiles.SelectedItems.Clear();
            pf.profile = new LyncProfile();
            editProfile();
        }

        private void btnSwitch_Click(object sender, RoutedEventArgs e)
        {
            ChangeProfile();
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            if (lvProfiles.SelectedItem != null)
            {
                LyncProfile profile = (LyncProfile)lvProfiles.SelectedItem;
                pf.profile = profile;
                editProfile();
            }
            else
                MessageBox.Show("Please select a profile to edit.", "Select Profile");
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            // The answer only decides saving; the window closes either way.
            Save();
            this.Close();
        }

        private void BtnDelete_Click(object sender, RoutedEventArgs e)
        {
            if (lvProfiles.SelectedItem != null)
            {
                var toBeDeleted = lvProfiles.SelectedItem;
                var view = lvProfiles.Items as IEditableCollectionView;
                // If the view can't remove, nothing happens and no message appears; the removal is
                // not persisted until Save.
                if (view.CanRemove)
                    view.Remove(toBeDeleted);
            }
            else
                MessageBox.Show("Please select a profile to delete.", "Select Profile");
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            Save();
        }

        private void lvProfiles_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Checks the clicked element's data context so double-clicks outside a row do nothing,
            // though the login then uses SelectedItem, not this item.
            LyncProfile item = ((FrameworkElement)e.OriginalSource).DataContext as LyncProfile;
            if (item != null)
                ChangeProfile();
        }

        private void ChangeProfile()
        {
            // Does nothing when no profile is selected.
            if(lvProfiles.SelectedItem != null)
            {
                LyncProfile profile = (LyncProfile)lvProfiles.SelectedItem;
                LyncUtils lyncUtils = new LyncUtils();
                lyncUtils.LoginLync(profile);
            }
        }
    }
}
