/*
 * Shows a message window with a headline, wrapped detail text, an optional link, an optional tick
 * box and one of four button sets. Setters write both a backing field and the matching named
 * element from the XAML. Each static ShowDialog overload builds a fresh window, fills it, centres
 * it on screen above other windows, then blocks in the inherited modal ShowDialog. A button's
 * click handler stores the answer in a static field that the overload returns. Overloads with the
 * tick box also pass back its checked state through an out parameter after the window closes.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Diagnostics;
using WPF.PL.WPFMain.Styles;

namespace WPF.PL.WPFMain.CustomControls
{
    public partial class MidafenMessageBox : SonicWindow, INotifyPropertyChanged
    {
        private string detailmessage;
        private string message;
        private MessageBoxButton msgbtn;
        private string hyperlinkname;
        private Visibility hyperlinkvisible;
        /// <summary>
        /// Static, so one value is shared by every instance; the button handlers write it and the
        /// static ShowDialog overloads read it after the modal call returns.
        /// </summary>
        private static MessageBoxResult returnResult;

        public MidafenMessageBox()
        {
            InitializeComponent();
            returnResult = MessageBoxResult.None;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Write-only. Collapsed rather than Hidden, so a switched-off tick box row takes no space
        /// and SizeToContent shrinks the window around the rest.
        /// </summary>
        public bool CBVisible
        {
            set 
            {
                if (value)
                {
                    this.dontshowcb.Visibility = Visibility.Visible;
                }
                else
                {
                    this.dontshowcb.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// These setters push the value straight into their XAML element and then raise
        /// PropertyChanged, so the text appears without any binding being set up.
        /// </summary>
        public string DetailMessage
        {
            get { return detailmessage; }
            set
            {
                detailmessage = value;
                this.detailmessagebox.Text = value;
                NotifyPropertyChanged("DetailMessage");
            }
        }

        public string Message
        {
            get { return message; }
            set
            {
                message = value;
                this.messagelabel.Content = value;
                NotifyPropertyChanged("Message");
            }
        }

        /// <summary>
        /// The field is set first; the Uri constructor then throws on null or on text that is not
        /// an absolute URI, before the link text changes.
        /// </summary>
        public string HyperlinkName
        {
            get { return hyperlinkname; }
            set
            {
                hyperlinkname = value;
                this.hyperlink.NavigateUri = new Uri(value);
                this.hyperlinkcontent.Text = value;
                this.hyperlink.Click += hyperlink_Click;
                NotifyPropertyChanged("HyperlinkName");
            }
        }

        /// <summary>
        /// Passes the link's address to Process.Start, which opens it with the shell's default
        /// handler for its scheme, such as the default browser for an http address.
        /// </summary>
        void hyperlink_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(hyperlink.NavigateUri.ToString());
        }

        public Visibility HyperlinkVisible
        {
            get { return hyperlinkvisible; }
            set
            {
                hyperlinkvisible = value;
                this.hyperlinktextblock.Visibility = value;
                NotifyPropertyChanged("HyperlinkVisible");
            }
        }

        /// <summary>
        /// Shows only the buttons of the chosen set and collapses the rest. The StackPanel order is
        /// No, Yes, Cancel, OK, so YesNoCancel reads No, Yes, Cancel from left to right. Any other
        /// value leaves every button as it was, which on a new window means all four visible.
        /// </summary>
        public MessageBoxButton MessageButtons
        {
            get { return msgbtn; }
            set
            {
                msgbtn = value;
                switch (value)
                {
                    case MessageBoxButton.OK:
                        yesbtn.Visibility = Visibility.Collapsed;
                        nobtn.Visibility = Visibility.Collapsed;
                        cancelbtn.Visibility = Visibility.Collapsed;
                        okbtn.Visibility = Visibility.Visible;
                        break;
                    case MessageBoxButton.OKCancel:
                        yesbtn.Visibility = Visibility.Collapsed;
                        nobtn.Visibility = Visibility.Collapsed;
                        cancelbtn.Visibility = Visibility.Visible;
                        okbtn.Visibility = Visibility.Visible;
                        break;
                    case MessageBoxButton.YesNo:
                        yesbtn.Visibility = Visibility.Visible;
                        nobtn.Visibility = Visibility.Visible;
                        cancelbtn.Visibility = Visibility.Collapsed;
                        okbtn.Visibility = Visibility.Collapsed;
                        break;
                    case MessageBoxButton.YesNoCancel:
                        yesbtn.Visibility = Visibility.Visible;
                        nobtn.Visibility = Visibility.Visible;
                        cancelbtn.Visibility = Visibility.Visible;
                        okbtn.Visibility = Visibility.Collapsed;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Forwards to WindowTitle from the base window; the static overloads set WindowTitle
        /// directly instead.
        /// </summary>
        public string Title
        {
            set { WindowTitle = value; }
            get { return WindowTitle; }
        }

        /// <summary>
        /// Plain modal overload with no link and no tick box. box.ShowDialog() below takes no
        /// arguments, so it calls the instance Window.ShowDialog, which blocks until a button
        /// handler closes the window.
        /// </summary>
        public static MessageBoxResult ShowDialog(string messagedetail, string message,
            string title, MessageBoxButton whichButtons = MessageBoxButton.OK)
        {
            MidafenMessageBox box = new MidafenMessageBox();
            box.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            box.Message = message;
            box.DetailMessage = messagedetail;
            box.WindowTitle = title;
            box.MessageButtons = whichButtons;
            box.HyperlinkVisible = Visibility.Collapsed;
            box.CBVisible = false;
            box.Topmost = true;
            box.ShowDialog();
            return returnResult;
        }

        /// <summary>
        /// Like the plain overload but shows the tick box and reads its IsChecked after the window
        /// closes. The box is not three-state, so the value comes back true or false.
        /// </summary>
        public static MessageBoxResult ShowDialog(string messagedetail, string message,
            string title, out Nullable<bool> dontshow, 
            MessageBoxButton whichButtons = MessageBoxButton.OK)
        {
            MidafenMessageBox box = new MidafenMessageBox();
            box.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            box.Message = message;
            box.DetailMessage = messagedetail;
            box.WindowTitle = title;
            box.MessageButtons = whichButtons;
            box.HyperlinkVisible = Visibility.Collapsed;
            box.CBVisible = true;
            box.Topmost = true;
            box.ShowDialog();
            dontshow = box.dontshowcb.IsChecked;
            return returnResult;
        }

        /// <summary>
        /// HyperlinkName is set before the link row is made visible. If url is not an absolute URI,
        /// the constructor throws before the window is shown.
        /// </summary>
        public static MessageBoxResult ShowDialog(string messagedetail, string message,
            string title, out Nullable<bool> dontshow, string url,
            MessageBoxButton whichButtons = MessageBoxButton.OK)
        {
            MidafenMessageBox box = new MidafenMessageBox();
            box.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            box.Message = message;
            box.DetailMessage = messagedetail;
            box.WindowTitle = title;
            box.MessageButtons = whichButtons;
            box.HyperlinkName = url;
            box.HyperlinkVisible = Visibility.Visible;
            box.CBVisible = true;
            box.Topmost = true;
            box.ShowDialog();
            dontshow = box.dontshowcb.IsChecked;
            return returnResult;
        }

        /// <summary>
        /// Leaves the title unset, so the window keeps whatever WindowTitle the base window starts
        /// with.
        /// </summary>
        public static MessageBoxResult ShowDialog(string messagedetail, string message,
            MessageBoxButton whichButtons = MessageBoxButton.OK)
        {
            MidafenMessageBox box = new MidafenMessageBox();
            box.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            box.Message = message;
            box.DetailMessage = messagedetail;
            box.MessageButtons = whichButtons;
            box.HyperlinkVisible = Visibility.Collapsed;
            box.CBVisible = false;
            box.Topmost = true;
            box.ShowDialog();
            return returnResult;
        }

        /// <summary>
        /// Modeless: Show returns at once and nothing here reads returnResult, so the caller gets
        /// no answer. A click still overwrites the shared static field.
        /// </summary>
        public static void Show(string messagedetail, string message,
            MessageBoxButton whichButtons = MessageBoxButton.OK)
        {
            MidafenMessageBox box = new MidafenMessageBox();
            box.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            box.Message = message;
            box.DetailMessage = messagedetail;
            box.MessageButtons = whichButtons;
            box.HyperlinkVisible = Visibility.Collapsed;
            box.CBVisible = false;
            box.Topmost = true;
            box.Show();
        }

        /// <summary>
        /// Raises PropertyChanged only when a listener is attached; with none it does nothing.
        /// </summary>
        private void NotifyPropertyChanged(String property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        /// <summary>
        /// Each handler closes the window and records its button's result. The modal loop ends only
        /// after the handler returns, so the result is in place when the static overload reads it.
        /// </summary>
        private void Cancelbtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
            returnResult = MessageBoxResult.Cancel;
        }

        private void Nobtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
            returnResult = MessageBoxResult.No;
        }

        private void Okbtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
            returnResult = MessageBoxResult.OK;
        }

        private void Yesbtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
            returnResult = MessageBoxResult.Yes;
        }
    }
}
