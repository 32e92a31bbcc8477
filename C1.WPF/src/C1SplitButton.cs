using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

namespace C1.WPF
{
    /// <summary>
    /// Represents a control that has a button and drop-down area with dropped content.
    /// </summary>
    [TemplatePart(Name = ButtonElementName, Type = typeof(System.Windows.Controls.Button))]
    [LicenseProvider()]
    public class C1SplitButton : C1DropDown
    {
        // The Name of the Element for Button part
        internal const string ButtonElementName = "Button";
        // Fields for Button part
        internal bool _isLoaded;

        internal System.Windows.Controls.Button _elementButton;

        /// <summary>
        /// Occurs when the Button element of C1SplitButton is clicked.
        /// </summary>
        public event RoutedEventHandler Click;
        private void InitializeButtonPart()
        {
            {
                _elementButton.Click += (s, e) =>
                {
                    if (Click != null)
                    {
                        Click(s, e);
                    }
                };
            }
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="C1SplitButton"/> class.
        /// </summary>
        public C1SplitButton()
        {
            this.DefaultStyleKey = typeof(C1SplitButton);
        }
        /// <summary>
        /// Builds the visual tree of the C1SplitButton when a new template is applied. 
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Current Missing Template Parts and Parameter
            string errorMessage = string.Empty;
            base.OnApplyTemplate();
            _isLoaded = true;

            _elementButton = GetTemplateChild<System.Windows.Controls.Button>(ButtonElementName, true, ref errorMessage);
            // Initialize parts of "Button" if it included completely.
            if (_elementButton != null)
            {
                InitializeButtonPart();
            }
            // Throw exceptions for the missing Template Parts and Parameter (if any). but the exceptions only apply to the runtime.
            if (!string.IsNullOrEmpty(errorMessage))
            {
                _isLoaded = false;
                if (!DesignerProperties.GetIsInDesignMode(this))
                {
                    throw new InvalidOperationException(
                        string.Format(CultureInfo.InvariantCulture, "Template cannot be applied to C1SplitButton.\nDetails: {0}", errorMessage));
                }
            }

        }

        #region GetTemplatePart
        private T GetTemplateChild<T>(string childName, bool required, ref string errors) where T : class
        {
            var templateChild = GetTemplateChild(childName);
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", childName, templateChild, required, ref errors);
            return templateChild as T;
        }

        private static T GetTemplateChildResource<T>(FrameworkElement root, string resourceName, bool required, ref string errors) where T : class
        {
            var resourceChild = root.Resources[resourceName];
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "resource", resourceName, resourceChild, required, ref errors);
            return resourceChild as T;
        }

        private static Storyboard GetTemplateChildResource(FrameworkElement root, string resourceName, bool required, ref string errors)
        {
            return GetTemplateChildResource<Storyboard>(root, resourceName, required, ref errors);
        }

        #endregion
    }
}
