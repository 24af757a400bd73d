/*
 * Edits the profile that MainWindow puts in the shared App.profile property before opening this
 * dialog. The grid binds to that profile and the password box is filled by hand. A successful save
 * writes the text boxes back onto that same object, which MainWindow then refreshes or appends to
 * its list. App.profile must be non-null before this window is constructed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ProfileManager;
using LyncProfile = ProfileManager.LyncProfileLib.LyncProfile;

namespace GUI
{
    /// <summary>
    /// Interaction logic for EditProfile.xaml
    /// </summary>
    public partial class EditProfile : Window
    {
        App pf = Application.Current as App;

        public EditProfile()
        {
            InitializeComponent();
            editGrid.DataContext = pf.profile;
            // PasswordBox.Password can't be a binding target, so the password is set manually. It
            // passes through Decrypt for display and through Encrypt again on save.
            txtPassword.Password = Encryptor.Decrypt(pf.profile.Password);
        }

        /// <summary>
        /// Only empties the controls; the shared profile keeps its values unless a save follows.
        /// </summary>
        private void Clear(object sender, RoutedEventArgs e)
        {
            txtSIPURI.Text          = String.Empty;
            txtLoginName.Text       = String.Empty;
            txtPassword.Password    = String.Empty;
            txtDescription.Text     = String.Empty;
            txtInternalServer.Text  = String.Empty;
            txtExternalServer.Text  = String.Empty;
        }

        private void btnCurrent_Click(object sender, RoutedEventArgs e)
        {
            LyncUtils lyncUtils     = new LyncUtils();
            // Fills only the connection fields from the client; password and description stay as
            // typed.
            LyncProfile profile     = lyncUtils.GetCurrentLyncInfo();
            txtSIPURI.Text          = profile.SipURI;
            txtLoginName.Text       = profile.LoginName;
            txtInternalServer.Text  = profile.InternalServer;
            txtExternalServer.Text  = profile.ExternalServer;
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (Validate())
            {
                // Writes onto the shared object itself, so MainWindow's list item changes through
                // the same reference.
                pf.profile.SipURI           = txtSIPURI.Text;
                pf.profile.LoginName        = txtLoginName.Text;
                pf.profile.Password         = Encryptor.Encrypt(txtPassword.Password);
                pf.profile.Description      = txtDescription.Text;
                pf.profile.InternalServer   = txtInternalServer.Text;
                pf.profile.ExternalServer   = txtExternalServer.Text;

                MessageBox.Show("Profile Saved.", "Saved");
                this.Close();
            }
            else
                MessageBox.Show("One or more of the fields are blank.", "Error");
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private bool Validate()
        {
            // Every field needs non-whitespace text, and a SIP URI equal to the literal
            // "Unavailable" is also refused.
            if (string.IsNullOrWhiteSpace(txtSIPURI.Text) || txtSIPURI.Text == "Unavailable")
                return false;
            if (string.IsNullOrWhiteSpace(txtLoginName.Text))
                return false;
            if (string.IsNullOrWhiteSpace(txtPassword.Password))
                return false;
            if (string.IsNullOrWhiteSpace(txtDescription.Text))
                return false;
            if (string.IsNullOrWhiteSpace(txtInternalServer.Text))
                return false;
            if (string.IsNullOrWhiteSpace(txtExternalServer.Text))
                return false;
    
            return true;
        }
    }
}
