/*
 * Extends the drop-down button with a ShowButton switch that shows or collapses the template's
 * arrow toggle. The base class finds the arrow toggle and popup during its own template step. This
 * class then sets the arrow's visibility, and sets it again whenever ShowButton changes. Opening
 * and closing the drop-down are left entirely to the base class.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;


namespace C1.WPF
{
    /// <summary>
    /// C1DropDown
    /// </summary>
    [LicenseProvider]
    public class C1DropDown : C1DropDownButton
    {
        #region template
        #region Nested Classes

        #endregion ' Nested Classes
        #endregion template

        #region fields



        #endregion
        
        #region Initialization

        /// <summary>
        /// Set by this class's OnApplyTemplate. It is a separate field from the base class member
        /// of the same name, and the base class code reads only its own.
        /// </summary>
        internal bool _isLoaded = false;


        #endregion Initialization

        #region constructor

        public C1DropDown()
        {
            DefaultStyleKey = typeof(C1DropDown);
        }

        #endregion // constructor


        #region Properties

        #region ShowButton Property
        /// <summary>
        /// Defaults to true, so the arrow toggle is visible unless ShowButton is set to false.
        /// </summary>
        public static readonly DependencyProperty ShowButtonProperty = DependencyProperty.Register(
            "ShowButton", typeof(bool), typeof(C1DropDown), new PropertyMetadata(true, OnShowButtonPropertyChanged));

        public bool ShowButton
        {
            get { return (bool)GetValue(ShowButtonProperty); }
            set { SetValue(ShowButtonProperty, value); }
        }

        private static void OnShowButtonPropertyChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var dropDown = d as C1DropDown;

            var oldValue = (bool)e.OldValue;

            dropDown.OnShowButtonChanged(oldValue);
        }

        #endregion // ShowButton Property

        #endregion Properties

        private void OnAfterApplyTemplate()
        {
            UpdateShowButton();
        }

        private void OnShowButtonChanged(bool oldValue)
        {
            UpdateShowButton();
        }
        

        private void UpdateShowButton()
        {
            // The arrow part is null until the base template step has found it, so a ShowButton
            // change made before the template is applied does nothing. OnAfterApplyTemplate then
            // applies the current value. Collapsed, rather than Hidden, also removes the arrow
            // from layout.
            if (_elementArrowToggle != null)
            _elementArrowToggle.Visibility = ShowButton ? Visibility.Visible : Visibility.Collapsed;
        }

        #region events

        #endregion // events

        #region overrides

        /// <summary>
        /// Called when the <see cref="C1DropDown"/> visual tree is attached
        /// to the document format presenter. 
        /// </summary>
        public override void OnApplyTemplate()
        {
            string errors = String.Empty;

            // Must run first: the base call looks up _elementArrowToggle, which UpdateShowButton
            // reads. If the base throws because its template parts are missing, the code below
            // does not run.
            base.OnApplyTemplate();

            _isLoaded = true;

            if (!String.IsNullOrEmpty(errors))
            {
                _isLoaded = false;
                if (!DesignerProperties.GetIsInDesignMode(this))
                {
                    throw new InvalidOperationException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Template cannot be applied to C1DropDown.\nDetails: {0}", errors));
                }
            }
            else
            {
                // Applies a ShowButton value that was set before the template existed.
                OnAfterApplyTemplate();
            }
        }


        #endregion // overrides

        #region rendering methods



        #endregion

        #region template methods

        #endregion template methods





    }
}
