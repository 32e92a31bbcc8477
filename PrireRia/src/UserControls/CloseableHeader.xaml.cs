/*
 * Tab header control that shows a title label with a small close button beside it. Clicking the
 * button raises Closing with this control as sender. Any exception thrown by a handler is logged
 * rather than leaving the click handler.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace PrireRia.UserControls
{
    /// <summary>
    /// Interaction logic for CloseableHeader.xaml
    /// </summary>
    public partial class CloseableHeader : UserControl
    {
        /// <summary>
        /// occurs when closed button is clicked
        /// </summary>
        public event CancelEventHandler Closing;

        /// <summary>
        /// header title
        /// </summary>
        public string Title
        {
            get { return PART_TabTitle.Content.ToString(); }
            set { PART_TabTitle.Content = value; }
        }

        /// <summary>
        /// closed button
        /// </summary>
        public Button CloseButton
        {
            get { return PART_CloseButton; }
            set { PART_CloseButton = value; }
        }

        /// <summary>
        /// show close button
        /// </summary>
        public Visibility ShowCloseButton
        {
            // Collapsed removes the button's space from the horizontal panel, while Hidden keeps
            // the gap after the title.
            get { return PART_CloseButton.Visibility; }
            set { PART_CloseButton.Visibility = value; }
        }

        /// <summary>
        /// CloseableHeader
        /// </summary>
        public CloseableHeader()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Raises the Closing event when the close button is clicked
        /// </summary>
        private void PART_CloseButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Closing != null)
                {
                    // A new CancelEventArgs is created for every click, so handlers always start
                    // with Cancel set to false.
                    Closing(this, new CancelEventArgs());
                }
            }
            catch (Exception ex)
            {
                // A handler that throws stops any later handlers in the invocation list, but the
                // exception is logged here instead of passing into WPF's event routing.
                Utils.Utils.WriteException(ex);
            }
        }
    }
}
