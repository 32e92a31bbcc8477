/*
 * Holds the template-part fields, the flags that gate two change events, and the constructor. The
 * constructor sets the default style key, applies active, window-state and drag visual states
 * without transitions on Loaded, and then calls SetCustomDefaultValues, which joins the default
 * canvas and wires input handlers. Template parts and resources are fetched through helpers that
 * report problems to a shared error string through ApplyTemplateHelper.VerifyTemplateChild.
 */
namespace C1.WPF {
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;

    public partial class C1Window {
        internal FrameworkElement _elementDrag;
        internal FrameworkElement _elementRoot;
        internal Button _elementClose;
        internal Border _elementResize;
        internal FrameworkElement _elementContent;
        internal Button _elementMaximize;
        internal Button _elementMinimize;

        /// <summary>
        /// When false, IsActiveChanged and WindowStateChanged are not raised; the constructor sets
        /// both true.
        /// </summary>
        private bool _throwIsActiveChanged;
        private bool _throwWindowStateChanged;

        internal C1MouseHelper dragHelper;

        public C1Window() {
            _throwIsActiveChanged = true;
            _throwWindowStateChanged = true;
            DefaultStyleKey = typeof(C1Window);
            Loaded += (a, b) => {
                ChangeVisualStateActive(false);
                ChangeVisualStateWindowState(false);
                ChangeVisualStateDrag(false);
            };
            SetCustomDefaultValues();
        }

        /// <summary>
        /// Returns null when the part is absent or of another type; the problem is appended to
        /// errors.
        /// </summary>
        private T GetTemplateChild<T>(string childName, bool required, ref string errors) where T : class {
            DependencyObject obj = GetTemplateChild(childName);
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", childName, obj, required, ref errors);
            return obj as T;
        }

        /// <summary>
        /// Gets the resource with the specified name.
        /// </summary>
        static T GetTemplateChildResource<T>(FrameworkElement root, string resourceName, bool required, ref string errors) where T : class {
            // Looks the name up in the given element's Resources and checks it the same way as
            // template parts.
            object res = root.Resources[resourceName];
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "resource", resourceName, res, required, ref errors);
            return (res as T);
        }

        static Storyboard GetTemplateChildResource(FrameworkElement root, string resourceName, bool required, ref string errors) {
            return GetTemplateChildResource<Storyboard>(root, resourceName, required, ref errors);
        }
    }
}
