/*
 * Logs a user in to a meter from a dialog and offers a change-password dialog. The constructor
 * chooses one of two login paths, which the OK button then follows. For meters that pass the
 * version check outside simulation mode, login happens on the device itself; otherwise it goes
 * through the view model. Messages and window closing that may start off the UI thread go through
 * the dispatcher captured at construction, and a shared flag keeps the unable-to-login message
 * from appearing twice in one attempt. On success an activity entry is written and the hosting
 * window closes with DialogResult true.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using WPF.PL.WPFMain.Styles;
using WPF.PL.WPFMain.MainUtils;
using WPF.PL.WPFMain.CustomControls;
using System.Windows.Threading;
using Midafen.CommManager.Protocols.Mms.MMSBase.ProgramInvocations;
using Midafen.Languages;
using PrireRia.Utils;
using PrireRia.Meters;
using System;
using PrireRia;



namespace WPF.PL.WPFMain.Windows.Main.Security
{
    public partial class UserLogin : UserControl
    {
        /// <summary>
        /// Same attached property as in ChangePassword: each non-null value set on a UIElement is
        /// appended to that element's CommandBindings. Unlike that copy, these accessors and the
        /// callback do not catch exceptions.
        /// </summary>
        public static DependencyProperty RegisterCommandBindingsProperty = DependencyProperty.RegisterAttached("RegisterCommandBindings", typeof(CommandBindingCollection), typeof(UserLogin), new PropertyMetadata(null, OnRegisterCommandBindingChanged));
        public static void SetRegisterCommandBindings(UIElement element, CommandBindingCollection value)
        {
            if (element != null)
            {
                element.SetValue(RegisterCommandBindingsProperty, value);
            }
        }
        public static CommandBindingCollection GetRegisterCommandBindings(UIElement element)
        {
            return element == null ? null : (CommandBindingCollection)element.GetValue(RegisterCommandBindingsProperty);
        }
        private static void OnRegisterCommandBindingChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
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

        /// <summary>
        /// Dispatcher of this control, captured in the constructor so message boxes and window
        /// closing can be marshalled to the UI thread from client callbacks.
        /// </summary>
        System.Windows.Threading.Dispatcher userlogingdispatcher;
        public UsersViewModel UVM { get; set; }
        public SonicMeter Meter { get; set; }

        /// <summary>
        /// Set once the unable-to-login message has been shown for the current attempt;
        /// btnOkPostUser_Click clears it at the start of each attempt, and
        /// Client_InformationReportReceived shows that message only while it is false.
        /// </summary>
        bool shownerrormessage;

        private Midafen.Languages.LanguageManager mLanguage;

        /// <summary>
        /// Filled by the OK handlers and used by LoggedIn as the user in the activity entry.
        /// </summary>
        public string username = string.Empty;
        public string password = string.Empty;
        public bool UserRights { get; set; }

        public UserLogin(UsersViewModel uvm, Midafen.Languages.LanguageManager languageManager, SonicMeter meter)
        {
            userlogingdispatcher = this.Dispatcher;
            mLanguage = languageManager;
            Meter = meter;
            UVM = uvm;
            InitializeComponent();
            this.DataContext = UVM;

            // Decided once here and read by btnOK_Click: true selects the device login, false the
            // view-model login. A meter in simulation mode always gets false.
            if (Utils.CompareVersions(Meter, new Version("02.08.00.0000"), true) && Meter.SimulationMode == false)
            {
                UserRights = true;
            }
            else
            {
                UserRights = false;
            }
        }
        void Client_LoggedOut(object sender, object data)
        {
            MakeMessageBox("LoginFailed", "Userloginfailed");
        }

        void Client_LoggedIn(object sender, object data)
        {
            Meter.UserLoggedIn = true;
            LoggedIn();
        }
        public void CleanUp()
        {
        }

        private void MakeMessageBox(string title, string message)
        {
            // Invoke blocks the calling thread until the box is closed; title and message are
            // language keys looked up through mLanguage.
            userlogingdispatcher.Invoke(new Action(() => MidafenMessageBox.ShowDialog(mLanguage.GetText(message), mLanguage.GetText(title), MessageBoxButton.OK)));
        }
        private void LoggedIn()
        {
            // BeginInvoke queues the closing work on the UI thread without waiting. The activity
            // entry and DialogResult are written only when a parent Window is found.
            userlogingdispatcher.BeginInvoke(new Action(() =>
            {
                CleanUp();
                Window parent = Utils.FindVisualParent<Window>(this) as Window;
                if (parent != null)
                {
                    DataBaseUtils.WriteToActivity(UVM.MCE, username, mLanguage.GetText("LoggedIn"), Meter.Name);
                    parent.DialogResult = true;
                    parent.Close();
                }
            }));
        }

        private void Client_InformationReportReceived(object sender, object informationReport)
        {
            if (informationReport != null)
            {
                try
                {
                    MmsInformationReportInfo infoReport = informationReport as MmsInformationReportInfo;
                    if (infoReport != null)
                    {
                        // Messages are matched without regard to case by upper-casing them; every
                        // "LOGIN INVALID" report shows the login-failed box again.
                        if (infoReport.Message.ToUpper().Contains("LOGIN INVALID"))
                        {
                            MakeMessageBox("LoginFailed", "Userloginfailed");
                        }
                        // An illegal-request report or error code 1 shows the unable-to-login box
                        // at most once until a new attempt clears the flag.
                        if (infoReport.Message.ToUpper().Contains("ILLEGAL REQUEST") || infoReport.ErrCode == 1)
                        {
                            if (shownerrormessage == false)
                            {
                                shownerrormessage = true;
                                MakeMessageBox("UnableToLogin", "UnableToLoginMessage");
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    MakeMessageBox("LoginFailed", "Userloginfailed");
                    Utils.WriteDebug("User Log Exception");
                    Utils.WriteException(ex);
                }
            }
        }

        private void btnOkPreUser_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (UVM.LogInUser(txtUser.Text, txtPassword.SecurePassword))
                {
                    Window parent = Utils.FindVisualParent<Window>(this) as Window;
                    if (parent != null)
                    {
                        // On success the username field becomes "admin", while the activity entry
                        // records the name that was typed.
                        username = "admin";
                        DataBaseUtils.WriteToActivity(UVM.MCE, txtUser.Text, mLanguage.GetText("LoggedIn"), Meter.Name);
                        parent.DialogResult = true;
                        parent.Close();
                    }
                }
                else
                {
                    // A failed login clears username so no earlier name is kept.
                    username = "";
                    MidafenMessageBox.ShowDialog(mLanguage.GetText("Userloginfailed"), mLanguage.GetText("LoginFailed"), MessageBoxButton.OK);
                }
            }
            catch (Exception ex)
            {
                MidafenMessageBox.ShowDialog(mLanguage.GetText("Userloginfailed"), mLanguage.GetText("LoginFailed"), MessageBoxButton.OK);
                Utils.WriteDebug("User Log Exception");
                Utils.WriteException(ex);

            }
        }
        private void btnOkPostUser_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the flag first lets this attempt show the unable-to-login message once.
            shownerrormessage = false;
            password = txtPassword.Password;
            username = txtUser.Text;

            // Logs in on the device with the plain password text; success marks the meter as
            // logged in before LoggedIn closes the dialog.
            if (Meter.Client.LoginToDevice(Meter.Name, txtUser.Text, txtPassword.Password))
            {
                Meter.UserLoggedIn = true;
                LoggedIn();
            }
            else
            {
                Meter.UserLoggedIn = false;
                // Setting the flag before showing the box keeps a later error report for this
                // attempt from showing the same message again.
                shownerrormessage = true;
                MakeMessageBox("UnableToLogin", "UnableToLoginMessage");
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (UserRights == true)
            {
                btnOkPostUser_Click(sender, e);
            }
            else
            {
                btnOkPreUser_Click(sender, e);
            }
        }

        private void btnChangePassword_Click(object sender, RoutedEventArgs e)
        {
            // The change-password control gets the same view model and meter, and it makes its own
            // version check to choose how to change the password.
            ChangePassword win = new ChangePassword(UVM, Meter);
            Window parent = Utils.FindVisualParent<Window>(this) as Window;
            if (parent != null)
            {
                SonicWindow changePasswordWindow = new SonicWindow { Owner = parent, Width = 395, Height = 240, WindowStartupLocation = WindowStartupLocation.CenterScreen, Content = win };
                // ShowDialog returns true only when the ChangePassword control set DialogResult to
                // true; a window closed any other way is reported as not changed.
                if (changePasswordWindow.ShowDialog().Value)
                {
                    MidafenMessageBox.ShowDialog(String.Format(mLanguage.GetText("Passwordchangedforuser"), txtUser.Text), mLanguage.GetText("PasswordChanged"), MessageBoxButton.OK);
                }
                else
                {
                    MidafenMessageBox.ShowDialog(String.Format(mLanguage.GetText("PasswordNOTchangedforuser"), txtUser.Text), mLanguage.GetText("PasswordNOTChanged"), MessageBoxButton.OK);
                }
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            txtUser.Focus();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
        }


    }
}
