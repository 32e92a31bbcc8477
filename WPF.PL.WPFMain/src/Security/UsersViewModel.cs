/*
 * Manages user accounts stored in MCE.Users: login and logout, admin-only creation of users and
 * granting of access rights, and password changes. LoggedInUser holds the session state; AddUser
 * and GrantAccessRight check it through AccessRights.DoesUserHaveAccess, so a user must log in
 * before those calls act. Passwords are stored as "PBKDF2$iterations$salt$hash" strings, while
 * older single SHA-256 values still verify in their own form. The constructor wires four routed
 * commands; only login has a working handler, which reads the password from a PasswordBox.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using HealthCareDataModel;
using System.ComponentModel;
using PrireRia;
using PrireRia.Utils;
using Midafen.Languages;
using WPF.PL.WPFMain.CustomControls;


namespace WPF.PL.WPFMain.Windows.Main.Security
{
    public class UsersViewModel : INotifyPropertyChanged
    {
        private LanguageManager mLanguage;
        public MeasConEntities2 MCE;
        private User _loggedInUser;
        private string _currentUserName;

        /// <summary>
        /// Setting this also raises IsLoggedIn, because IsLoggedIn is derived from it and has no
        /// setter to raise its own notification.
        /// </summary>
        public User LoggedInUser
        {
            get { return _loggedInUser; }
            set
            {
                _loggedInUser = value;
                RaisePropertyChanged("LoggedInUser");
                RaisePropertyChanged("IsLoggedIn");
            }
        }
        
        public string CurrentUserName
        {
            get { return _currentUserName; }
            set
            {
                _currentUserName = value;
                RaisePropertyChanged("CurrentUserName");
            }
        }

        public bool IsLoggedIn
        {
            get { return LoggedInUser != null; }
        }

        /// <summary>
        /// Queries the database on every get and returns the names in descending order.
        /// </summary>
        public List<string> Users
        {
            get { return MCE.Users.OrderByDescending(u => u.User1).Select(u => u.User1).ToList(); }
        }

        /// <summary>
        /// Filled by InitCommands so that a view can add these bindings to its own CommandBindings.
        /// </summary>
        public CommandBindingCollection CommandBindings { get; }=new CommandBindingCollection();

        // The constant salt of the older stored values, a single SHA-256 each; they still verify.
        private readonly byte[] _salt = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 };

        public UsersViewModel(MeasConEntities2 mce)
        {
            MCE = mce;
            InitCommands();
            // The as cast gives null when the "LangNew" resource is missing or is not a
            // LanguageManagerEx.
            mLanguage = System.Windows.Application.Current.Resources["LangNew"] as LanguageManagerEx;

        }

        /// <summary>
        /// With no stored value, a new "PBKDF2$iterations$salt$hash" value (PBKDF2-SHA256, random
        /// salt). With a stored value, the password hashed in that value's form, to compare with it:
        /// one without the PBKDF2 mark is an older single SHA-256 of the constant salt.
        /// </summary>
        private string HashPassword(string password, string stored = null)
        {
            // A null stored value or one with the PBKDF2 mark takes this path; any other stored
            // value is treated as an older SHA-256 value.
            if (stored == null || stored.StartsWith("PBKDF2$"))
            {
                // A stored "PBKDF2$100000$salt$hash" splits into the mark, iteration count, base64
                // salt and hash. Reusing its iterations and salt makes the result equal the stored
                // string exactly when the password matches. A malformed value throws here or in
                // the parses below.
                string[] parts = stored?.Split('$');
                int iterations = parts != null ? int.Parse(parts[1]) : 100000;
                byte[] salt = parts != null ? Convert.FromBase64String(parts[2]) : new byte[16];
                if (parts == null)
                {
                    using (var rng = new RNGCryptoServiceProvider())
                        rng.GetBytes(salt);
                }
                // 32 derived bytes give a 44-character base64 hash, and a 16-byte salt gives a
                // 24-character base64 salt.
                using (var pbkdf2 = new Rfc2898DeriveBytes(password, salt, iterations, HashAlgorithmName.SHA256))
                    return "PBKDF2$" + iterations + "$" + Convert.ToBase64String(salt) + "$" + Convert.ToBase64String(pbkdf2.GetBytes(32));
            }
            SHA256Managed sha256 = new SHA256Managed();
            // Older values were hashed from these code-page bytes with the salt placed first, so
            // both the encoding and the order must stay as they are for those values to keep
            // verifying.
            byte[] plainBytes = Encoding.Default.GetBytes(password);
            byte[] plainBytesWithSalt = new byte[plainBytes.Length + _salt.Length];
            Array.Copy(_salt, plainBytesWithSalt, _salt.Length);
            Array.Copy(plainBytes, 0, plainBytesWithSalt, _salt.Length, plainBytes.Length);
            
            // Has no mark, so ValidateUser compares it directly with the stored base64 string.
            return Convert.ToBase64String(sha256.ComputeHash(plainBytesWithSalt));
        }

        public void GrantAccessRight(string userName, AccessRights.EAccessRights right)
        {
            userName = userName.ToUpper();
            // Throws InvalidOperationException when no user has this name, even before the admin
            // check.
            var user = MCE.Users.First(u => u.User1 == userName);

            // When the logged-in user lacks Admin, nothing happens and the caller gets no signal.
            if (AccessRights.DoesUserHaveAccess(this.LoggedInUser, AccessRights.EAccessRights.Admin))
            {
                AccessRights.AddUserAccessRight(MCE, user, right);
            }
        }

        public void AddUser(string userName, string password, string passwordHint)
        {
            if (AccessRights.DoesUserHaveAccess(this.LoggedInUser, AccessRights.EAccessRights.Admin))
            {
                // Names are uppercased in every method so that lookups match no matter how the
                // name was typed.
                userName = userName.ToUpper();
                passwordHint = passwordHint.ToUpper();
                if (MCE.Users.FirstOrDefault(u => u.User1 == userName) != null)
                {
                    MidafenMessageBox.ShowDialog(mLanguage.GetText("Auserbythatnamealreadtexists"), 
                                                mLanguage.GetText("ExistingUser"), MessageBoxButton.OK);
                    return;
                }
                // Both sides are uppercased, so the check ignores case. For example, password
                // "abc" and hint "MY ABC PET" are rejected. An empty password is contained in any
                // hint, so it is always rejected.
                if (passwordHint.Contains(password.ToUpper()))
                {
                    MidafenMessageBox.ShowDialog(mLanguage.GetText("Thepwdhintmaynotcontainthepwd"), 
                                                mLanguage.GetText("InvalidPasswordHint"), MessageBoxButton.OK);
                    return;
                }
                // New users always get the PBKDF2 form with a fresh random salt.
                var hashedPwd = HashPassword(password);
                var newUser = MCE.Users.CreateObject();
                newUser.User1 = userName;
                newUser.Password = hashedPwd;
                newUser.Hint = passwordHint;
                MCE.Users.AddObject(newUser);
                MCE.SaveSonicChanges();
            }
        }

        public void DeleteUser(string userName)
        {
            
        }

        public void Logout()
        {
            LoggedInUser = null;
        }

        public bool LogInUser(string userName, SecureString pwd)
        {
            userName = userName.ToUpper();
            // On failure, LoggedInUser is left unchanged, so any previous session stays in place.
            bool isValidUser = ValidateUser(userName, pwd);
            if (isValidUser)
            {
                LoggedInUser = MCE.Users.First(u => u.User1 == userName);
            }
            return isValidUser;
        }

        public void ChangeUserPassword(string userName, SecureString oldPwd, SecureString newPwd)
        {
            userName = userName.ToUpper();
            string pwdStr = string.Empty;
            // The old password must verify before anything changes; the method returns no result
            // either way.
            if (ValidateUser(userName, oldPwd))
            {
                var user = MCE.Users.First(u => u.User1 == userName);
                if (user != null)
                {
                    pwdStr = SecurityUtils.StringFromSecureString(newPwd);
                    // An empty new password leaves the stored value unchanged.
                    if (!string.IsNullOrEmpty(pwdStr))
                    {
                        // The new value is always in PBKDF2 form, so a password change moves an
                        // account from the older SHA-256 form to PBKDF2.
                        var hashedPwd = HashPassword(pwdStr);
                        user.Password = hashedPwd;
                        MCE.SaveSonicChanges();
                    }
                }
            }
        }

        public bool ValidateUser(string userName, SecureString pwd)
        {
            bool isValid = false;
            userName = userName.ToUpper();
            try
            {
                var user = MCE.Users.FirstOrDefault(u => u.User1 == userName);
                if (user != null)
                {
                    string pwdStr = string.Empty;
                    pwdStr = SecurityUtils.StringFromSecureString(pwd);
                    // An empty password never validates.
                    if (!string.IsNullOrEmpty(pwdStr))
                    {
                        // Hashing with the stored value's own form and parameters lets a single
                        // string comparison serve both PBKDF2 and older values.
                        isValid = HashPassword(pwdStr, user.Password) == user.Password;
                    }
                }
            }
            catch(Exception ex)
            {
                PrireRia.Utils.Utils.WriteException(ex, "");
            }
            return isValid;
        }

        #region Commands

        private void InitCommands()
        {
            // Each row holds the command, its Executed handler and its CanExecute handler, in that
            // order, matching the casts below. The static command fields are initialised before
            // any constructor runs, so none of these fields is null here.
            object[,] commandsIs = new object[,]
                             {{CmdLoginUser, new ExecutedRoutedEventHandler(OnLoginExecuted), 
                                             new CanExecuteRoutedEventHandler(OnLoginCanExecute)},
                              {CmdAddUser,   new ExecutedRoutedEventHandler(OnAddExecuted), 
                                             new CanExecuteRoutedEventHandler(OnAddCanExecute)},
                              {CmdEditUser,  new ExecutedRoutedEventHandler(OnEditExecuted), 
                                             new CanExecuteRoutedEventHandler(OnEditCanExecute)},
                              {CmdDeleteUser,new ExecutedRoutedEventHandler(OnDeleteExecuted), 
                                             new CanExecuteRoutedEventHandler(OnDeleteCanExecute)}};
            for (int i = 0; i < commandsIs.GetLength(0); i++)
            {
                var command = new CommandBinding((ICommand)commandsIs[i, 0], 
                                                 (ExecutedRoutedEventHandler)commandsIs[i, 1], 
                                                 (CanExecuteRoutedEventHandler)commandsIs[i, 2]);
                // Registers the binding for the UsersViewModel type and also keeps it in the
                // instance's CommandBindings for a view to attach.
                CommandManager.RegisterClassCommandBinding(typeof(UsersViewModel), command);
                CommandBindings.Add(command);
            }
        }

        public static RoutedUICommand CmdLoginUser = new RoutedUICommand("Login", "CmdLoginUser", 
                                                                         typeof(UsersViewModel));
        public static RoutedUICommand CmdAddUser = new RoutedUICommand("Add", "CmdAddUser", 
                                                                       typeof(UsersViewModel));
        public static RoutedUICommand CmdEditUser = new RoutedUICommand("Edit", "CmdEditUser", 
                                                                        typeof(UsersViewModel));
        public static RoutedUICommand CmdDeleteUser = new RoutedUICommand("Delete", "CmdDeleteUser", 
                                                                          typeof(UsersViewModel));

        public void OnLoginCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Login is always enabled; the credential checks happen in LogInUser.
            e.CanExecute = true;
        }

        public void OnLoginExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // CommandParameter must be the PasswordBox itself, so the password is read as a
                // SecureString rather than through a binding. Any other parameter throws
                // InvalidCastException, which the catch below logs. The result of LogInUser is
                // discarded, so the UI sees the outcome only through the LoggedInUser and
                // IsLoggedIn notifications.
                LogInUser(CurrentUserName, ((PasswordBox) e.Parameter).SecurePassword);
            }
            catch(Exception ex)
            {
                PrireRia.Utils.Utils.WriteException(ex, "");
            }
        }

        public void OnAddCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            
        }

        public void OnAddExecuted(object sender, ExecutedRoutedEventArgs e)
        {

        }

        public void OnEditCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {

        }

        public void OnEditExecuted(object sender, ExecutedRoutedEventArgs e)
        {

        }

        public void OnDeleteCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {

        }

        public void OnDeleteExecuted(object sender, ExecutedRoutedEventArgs e)
        {
        }


        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged(string property)
        {
            // Is null when nothing has subscribed, and the check avoids a NullReferenceException
            // in that case.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
    }
}
