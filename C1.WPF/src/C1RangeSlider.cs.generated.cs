/*
 * Applies the control template by looking up each named part, wiring drag, key and click handlers
 * to the parts it finds, and collecting any part problems into one shared error string. If that
 * string stays empty, the visual states are set and the orientation and track layout are
 * refreshed; otherwise the control stays unloaded and, outside the designer, throws. Changes to
 * IsMouseOver and IsFocused are routed to the handlers that update the matching visual-state
 * groups.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using C1.Util.Licensing;

namespace C1.WPF
{
    public partial class C1RangeSlider : Control
    {
        #region Template

        public override void OnApplyTemplate()
        {
            string errors = string.Empty;
            base.OnApplyTemplate();
            // Set before the parts are wired so the later orientation and layout steps can run; it
            // is reset to false below if any part is reported as a problem.
            _isLoaded = true;

            // Parts fetched with true are required: the horizontal thumbs, both horizontal repeat
            // buttons and HorizontalTemplate. The middle and vertical parts are optional and may
            // stay null.
            _elementLowerThumb = GetTemplateChild<Thumb>(LowerThumbElementName, true, ref errors);
            if (_elementLowerThumb != null)
            {
                InitializeLowerThumbPart();
            }

            _elementUpperThumb = GetTemplateChild<Thumb>(UpperThumbElementName, true, ref errors);
            if (_elementUpperThumb != null)
            {
                InitializeUpperThumbPart();
            }

            // The repeat button takes the control's Delay and Interval values only here, when its
            // part is initialized.
            _elementDecreaseRepeatButton = GetTemplateChild<RepeatButton>(DecreaseRepeatButtonElementName, true, ref errors);
            if (_elementDecreaseRepeatButton != null)
            {
                InitializeDecreaseRepeatButtonPart();
            }

            _elementIncreaseRepeatButton = GetTemplateChild<RepeatButton>(IncreaseRepeatButtonElementName, true, ref errors);
            if (_elementIncreaseRepeatButton != null)
            {
                InitializeIncreaseRepeatButtonPart();
            }

            _elementMiddleThumb = GetTemplateChild<Thumb>(MiddleThumbElementName, false, ref errors);
            if (_elementMiddleThumb != null)
            {
                InitializeMiddleThumbPart();
            }

            _elementVerticalLowerThumb = GetTemplateChild<Thumb>(VerticalLowerThumbElementName, false, ref errors);
            if (_elementVerticalLowerThumb != null)
            {
                InitializeVerticalLowerThumbPart();
            }

            _elementVerticalUpperThumb = GetTemplateChild<Thumb>(VerticalUpperThumbElementName, false, ref errors);
            if (_elementVerticalUpperThumb != null)
            {
                InitializeVerticalUpperThumbPart();
            }

            _elementVerticalMiddleThumb = GetTemplateChild<Thumb>(VerticalMiddleThumbElementName, false, ref errors);
            if (_elementVerticalMiddleThumb != null)
            {
                InitializeVerticalMiddleThumbPart();
            }

            _elementVerticalDecreaseRepeatButton = GetTemplateChild<RepeatButton>(VerticalDecreaseRepeatButtonElementName, false, ref errors);
            if (_elementVerticalDecreaseRepeatButton != null)
            {
                InitializeVerticalDecreaseRepeatButtonPart();
            }

            _elementVerticalIncreaseRepeatButton = GetTemplateChild<RepeatButton>(VerticalIncreaseRepeatButtonElementName, false, ref errors);
            if (_elementVerticalIncreaseRepeatButton != null)
            {
                InitializeVerticalIncreaseRepeatButtonPart();
            }

            _elementHorizontalTemplate = GetTemplateChild<Grid>(HorizontalTemplateElementName, true, ref errors);
            _elementVerticalTemplate = GetTemplateChild<Grid>(VerticalTemplateElementName, false, ref errors);

            // Any recorded problem leaves _isLoaded false, so UpdateTrackLayout and
            // OnOrientationChanged do nothing. In the designer the error is not thrown.
            if (!string.IsNullOrEmpty(errors))
            {
                _isLoaded = false;
                if (!DesignerProperties.GetIsInDesignMode(this))
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Template cannot be applied to C1RangeSlider.\nDetails: {0}", errors));
                }
            }
            else
            {
                ChangeVisualStateCommon(false);
                ChangeVisualStateFocus(false);
                // Runs last because it needs both template grids fetched and _isLoaded set. It
                // shows the grid for the current Orientation and sizes its star columns or rows
                // from the current values.
                OnAfterApplyTemplate();
            }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // IsMouseOver and IsFocused are inherited framework properties, so their changes are
            // caught here instead of through callbacks registered in this class.
            if (e.Property == UIElement.IsMouseOverProperty)
            {
                OnIsMouseOverPropertyChanged(this, e);
            }
            else if (e.Property == UIElement.IsFocusedProperty)
            {
                OnIsFocusedPropertyChanged(this, e);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Fetches a named part and lets ApplyTemplateHelper record a missing or mistyped element
        /// into errors. The cast yields null in either case, so callers check for null before
        /// wiring handlers.
        /// </summary>
        private T GetTemplateChild<T>(string childName, bool required, ref string errors) where T : class
        {
            var element = base.GetTemplateChild(childName);
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", childName, element, required, ref errors);
            return element as T;
        }

        private static T GetTemplateChildResource<T>(FrameworkElement root, string resourceName, bool required, ref string errors) where T : class
        {
            // Looks up the key only in root's own Resources and checks the result the same way as
            // template parts, recording problems under the label resource.
            var resource = root.Resources[resourceName];
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "resource", resourceName, resource, required, ref errors);
            return resource as T;
        }

        private static Storyboard GetTemplateChildResource(FrameworkElement root, string resourceName, bool required, ref string errors)
        {
            return GetTemplateChildResource<Storyboard>(root, resourceName, required, ref errors);
        }
        #endregion
    }
}
