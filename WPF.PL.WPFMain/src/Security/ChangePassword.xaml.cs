/*
 * Lets a user change a meter password from a dialog, choosing between two ways of doing it by the
 * meter's version. OK_Click runs a version check against 2.8 and calls either UsersChangePassword,
 * which logs in to the device and sends a program invocation carrying a crypt-hashed password, or
 * OldChangPassword, which passes the secure passwords to the view model. Both paths require the
 * new and confirm boxes to match. On success, each sets the hosting window's DialogResult to true
 * and closes it, which is how the caller learns the outcome. Any exception from either path is
 * logged and shown in a message box.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Midafen.Languages;
using PrireRia.Meters;
using PrireRia.Utils;
using WPF.PL.WPFMain.CustomControls;
using WPF.PL.WPFMain.Styles;
using PrireRia;
using System.Security;
using System.Runtime.InteropServices;

namespace WPF.PL.WPFMain.Windows.Main.Security
{
    /// <summary>
    /// Interaction logic for ChangePassword.xaml
    /// </summary>
    public partial class ChangePassword : UserControl
    {
        /// <summary>
        /// Language manager used for every user-facing message in this control, including the error
        /// box in OK_Click.
        /// </summary>
        LanguageManager mLanguage;
        public UsersViewModel UVM { get; set; }
        SonicMeter Meter { get; set; }


        #region Initialization
        public ChangePassword(UsersViewModel uvm, SonicMeter meter)
        {
            InitializeComponent();
            Meter = meter;
            // The "LangNew" resource must be a LanguageManagerEx; a missing resource or one of
            // another type leaves mLanguage null, so the control reports the error, shuts the
            // application down and returns before UVM and the data context are set.
            mLanguage = this.FindResource("LangNew") as LanguageManagerEx;
            if (mLanguage == null)
            {
                FrmMessage msg = new FrmMessage("No languages found", "Initialization error", MessageIcons.Error);
                msg.ShowDialog();
                System.Windows.Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
                System.Windows.Application.Current.Shutdown();
                return;
            }
            UVM = uvm;
            this.DataContext = UVM; 
        }
        #endregion

        #region General Subscription Property for this container
        /// <summary>
        /// Attached property whose change callback copies a CommandBindingCollection into the
        /// target element's own CommandBindings, so XAML can hand a set of bindings to an element
        /// through one property.
        /// </summary>
        public static DependencyProperty RegisterCommandBindingsProperty = DependencyProperty.RegisterAttached("RegisterCommandBindings", typeof(CommandBindingCollection), typeof(ChangePassword), new PropertyMetadata(null, OnRegisterCommandBindingChanged));
        public static void SetRegisterCommandBindings(UIElement element, CommandBindingCollection value)
        {
            try
            {
                if (element != null)
                {
                    element.SetValue(RegisterCommandBindingsProperty, value);
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex);
            }
        }
        public static CommandBindingCollection GetRegisterCommandBindings(UIElement element)
        {
            // Stays null when the element is null or reading the value throws.
            CommandBindingCollection commandBindings = null;
            try
            {
                commandBindings = element == null ? null : (CommandBindingCollection)element.GetValue(RegisterCommandBindingsProperty);
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex);
            }
            return commandBindings;
        }
        /// <summary>
        /// Each new non-null value is appended to the element's bindings, and bindings added by an
        /// earlier value are not removed; non-UIElement targets and null values are ignored, and
        /// exceptions are logged instead of thrown.
        /// </summary>
        private static void OnRegisterCommandBindingChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                UIElement element = sender as UIElement;
                if (element != null)
                {
                    CommandBindingCollection newCommands = e.NewValue as CommandBindingCollection;
                    if (newCommands != null)
                    {
                        element.CommandBindings.AddRange(newCommands);
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex);
            }
        }
        #endregion

        #region OK and Cancel Clicked
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // When the version check returns true the device changes the password itself;
                // otherwise the view model does.
                if (PrireRia.Utils.Utils.CompareVersions(Meter, new Version("2.8"), true))
                {
                    UsersChangePassword();
                }
                else
                {
                    OldChangPassword();
                }
            }
            catch (Exception ex)
            {
                // Errors from either path are logged and shown under the ErrorChangingPassword
                // header; an empty user name in UsersChangePassword, for example, ends up here.
                Utils.WriteException(ex);
                MidafenMessageBox.ShowDialog(ex.Message, mLanguage.GetText("ErrorChangingPassword"), MessageBoxButton.OK);
            }
        }

        private void UsersChangePassword()
        {
            if (txtNewPassword.Password == txtConfirmPassword.Password)
            {
                // The current password must be accepted by a device login before any change is
                // sent; a rejected login shows the cannot-login message and leaves the dialog
                // open.
                if (Meter.Client.LoginToDevice(Meter.Name, txtUser.Text, txtPassword.Password))
                {
                    string user = txtUser.Text;
                    // The salt is the first and last characters of the user name, lowercased:
                    // "Alice" gives "ae". An empty name makes user[0] throw, which OK_Click
                    // catches.
                    string salt = user[0].ToString().ToLower() + user[user.Length - 1].ToString().ToLower();
                    // The invocation argument holds the user name and the crypt output of the new
                    // password, for example changePwd(Alice,<hash>).
                    string script = "changePwd(" + user + "," + UnixCrypt.Crypt(salt, txtNewPassword.Password) + ")";
                    Meter.Client.Client.StartProgramInvocation(Meter.Name, "Users_I01_PI_Users", script);
                    user = null;
                    salt = null;
                    script = null;
                    // The program invocation started above is stopped under the same name once the
                    // script has been sent.
                    Meter.Client.Client.StopProgramInvocation(Meter.Name, "Users_I01_PI_Users");
                    Window parent = PrireRia.Utils.Utils.FindVisualParent<Window>(this) as Window;
                    // Setting DialogResult to true is what makes the caller's ShowDialog return
                    // true and report the password as changed.
                    parent.DialogResult = true;
                    parent.Close();
                }
                else
                {
                    MidafenMessageBox.ShowDialog(mLanguage.GetText("PasswordChangeCantLoginMessage"), mLanguage.GetText("PasswordChangeCantLoginHeader"), MessageBoxButton.OK);
                }
            }
            else
            {
                MidafenMessageBox.ShowDialog(mLanguage.GetText("NewPasswordandConfirmPasswordmustmatch"), mLanguage.GetText("ErrorChangingPassword"), MessageBoxButton.OK);
            }
        }
        private void OldChangPassword()
        {
            // Both secure passwords are turned into plain strings only for this equality check.
            if (SecurityUtils.StringFromSecureString(txtNewPassword.SecurePassword) == SecurityUtils.StringFromSecureString(txtConfirmPassword.SecurePassword))
            {
                // The view model receives the SecurePassword objects, not plain strings.
                UVM.ChangeUserPassword(txtUser.Text, txtPassword.SecurePassword, txtNewPassword.SecurePassword);
                Window parent = PrireRia.Utils.Utils.FindVisualParent<Window>(this) as Window;
                parent.DialogResult = true;
                parent.Close();
            }
            else
            {
                MidafenMessageBox.ShowDialog(mLanguage.GetText("NewPasswordandConfirmPasswordmustmatch"), mLanguage.GetText("ErrorChangingPassword"), MessageBoxButton.OK);
            }
        }
        #endregion

        #region Events
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            txtUser.Focus();
        }
        #endregion

    }
    public class SecurityUtils
    {
        /// <summary>
        /// Copies the secure string into an unmanaged BSTR and builds a managed string from it; the
        /// finally block then zeroes and frees the BSTR. Any conversion failure is swallowed and
        /// returns an empty string.
        /// </summary>
        public static string StringFromSecureString(SecureString secureString)
        {
            IntPtr stringPtr = new IntPtr();
            string secureStringVal = string.Empty;
            try
            {
                stringPtr = Marshal.SecureStringToBSTR(secureString);
                secureStringVal = Marshal.PtrToStringBSTR(stringPtr);
            }
            catch
            {
                secureStringVal = string.Empty;
            }
            finally
            {
                // stringPtr stays IntPtr.Zero when SecureStringToBSTR fails, so only a BSTR that
                // was actually allocated is zeroed and freed.
                if (stringPtr != IntPtr.Zero)
                    Marshal.ZeroFreeBSTR(stringPtr);
            }
            return secureStringVal;
        }

    }
}
