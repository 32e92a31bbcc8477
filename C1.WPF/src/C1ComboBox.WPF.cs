/*
 * A selectable item for the C1ComboBox control, built on ContentControl, that keeps its template's
 * visual states and content presenter in step with its own properties. Visual states fall into
 * three groups (common, focus, selection); they are set without transitions when the item loads or
 * a template is applied, and with transitions from the property-change callbacks. The template's
 * ContentPresenter shows the item's Content, or null while the item is swapped out. Changing
 * IsSelected pushes the selection to a parent C1ComboBox. Template errors are collected as text
 * and thrown, except in the designer.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Automation.Peers;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Controls;

#region NAMESPACE

    namespace C1.WPF
    {
        #region Class: C1ComboBoxItem
        /// <summary>
        /// Represents an item that can be selected in a <see cref="C1ComboBox"/> control.
        /// </summary>
        [TemplateVisualState(Name = "Normal", GroupName = "CommonStates")]
        [TemplateVisualState(Name = "MouseOver", GroupName = "CommonStates")]
        [TemplateVisualState(Name = "Disabled", GroupName = "CommonStates")]
        [TemplateVisualState(Name = "Unselected", GroupName = "SelectionStates")]
        [TemplatePart(Name = C1ComboBoxItem.ContentPresenterElementName, Type = typeof(ContentPresenter))]
        [TemplateVisualState(Name = "Focused", GroupName = "FocusStates")]
        [TemplateVisualState(Name = "Unfocused", GroupName = "FocusStates")]
        [TemplateVisualState(Name = "Selected", GroupName = "SelectionStates")]
        public class C1ComboBoxItem : ContentControl
        {
            #region ** fields

            /// <summary>
            /// Name of the template part looked up in OnApplyTemplate; the class's TemplatePart
            /// attribute refers to it too.
            /// </summary>
            internal const string ContentPresenterElementName = "ContentPresenter";
            internal object Item;
            /// <summary>
            /// When true, UpdateContentPresenter gives the presenter null instead of Content; only
            /// the SwappedOut setter writes it.
            /// </summary>
            bool _swappedOut;
            /// <summary>
            /// Set to true while the template is applied and reset to false if any template errors
            /// were collected.
            /// </summary>
            internal bool _isLoaded;
            /// <summary>
            /// Cached template part; it stays null until a template supplies a ContentPresenter,
            /// and OnBeforeApplyTemplate still uses the previous one before a new template is
            /// applied.
            /// </summary>
            internal ContentPresenter _elementContentPresenter;

            #endregion

            #region ** SwappedOut property
            /// <summary>
            /// Write-only: setting it updates the presenter at once if a template is applied;
            /// otherwise the flag is only stored and is used later by
            /// InitializeContentPresenterPart.
            /// </summary>
            internal bool SwappedOut 
            { 
                set 
                { 
                    _swappedOut = value; 
                    UpdateContentPresenter(); 
                } 
            }

            #endregion

            #region ** control initialization

            /// <summary>
            /// Initializes a new instance of the <see cref="C1ComboBoxItem"/> class.
            /// </summary>
            public C1ComboBoxItem()
            {
                // Makes the control look up the theme style keyed by this type.
                DefaultStyleKey = typeof(C1ComboBoxItem);
                // Snaps all three state groups without transitions on load, so the item shows its
                // current state at once instead of animating into it.
                Loaded += (sender, e) =>
                {
                    ChangeVisualStateCommon(false);
                    ChangeVisualStateFocus(false);
                    ChangeVisualStateSelection(false);
                };
                // Enabling or disabling animates into the Disabled, MouseOver or Normal state.
                IsEnabledChanged += (sender, e) => ChangeVisualStateCommon(true);
                SetCustomDefaultValues();
            }

            private void SetCustomDefaultValues()
            {

                // The registered default is false, so this local value does not change the
                // effective value.
                IsSelected = false;
                // Keeps the item out of Tab navigation.
                IsTabStop = false;
            }

            /// <summary>
            /// Acts only when the logical parent is a C1ComboBox; an item that is not a direct
            /// logical child of one changes only its own visual state.
            /// </summary>
            private void OnIsSelectedChanged(bool oldValue)
            {
                var owner = Parent as C1ComboBox;
                if (owner != null)
                {
                    if (IsSelected)
                    {
                        owner.SelectedItem = this;
                    }
                    else
                    {
                        // Identity check: deselecting an item that is not the owner's current
                        // SelectedItem leaves the owner's selection as it is.
                        if (ReferenceEquals(owner.SelectedItem, this))
                        {
                            owner.SelectedIndex = C1ComboBox.NOTHING_SELECTED_INDEX;
                        }
                    }
                }
            }

            #endregion

            #region ** layout appearing

            /// <summary>
            /// Builds the visual tree of the control when a new template is applied.
            /// </summary>
            public override void OnApplyTemplate()
            {
                // Must run before base.OnApplyTemplate builds the new tree, so the content is
                // detached from the old presenter before the new one receives it; a WPF element
                // can have only one visual parent.
                OnBeforeApplyTemplate();
                // Collects messages from VerifyTemplateChild; an empty string after the lookups
                // means the template was accepted.
                string errors = string.Empty;
                base.OnApplyTemplate();
                _isLoaded = true;
                _elementContentPresenter = GetTemplateChild<ContentPresenter>(ContentPresenterElementName, false, ref errors);
                if (_elementContentPresenter != null)
                {
                    InitializeContentPresenterPart();
                }
                // On errors the item is marked not loaded, and the exception is thrown only
                // outside design mode, so a designer can still show the control.
                if (!string.IsNullOrEmpty(errors))
                {
                    _isLoaded = false;
                    if (!DesignerProperties.GetIsInDesignMode(this))
                    {
                        throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture,
                            "Template cannot be applied to C1ComboBoxItem.\nDetails: {0}", errors));
                    }
                }
                else
                {
                    // A valid template starts in the current states without animation.
                    ChangeVisualStateCommon(false);
                    ChangeVisualStateFocus(false);
                    ChangeVisualStateSelection(false);
                }
            }

            /// <summary>
            /// Looks up a named part, has ApplyTemplateHelper record any problem in errors, and
            /// returns the part cast to T; the cast gives null when the part is absent or of
            /// another type.
            /// </summary>
            private T GetTemplateChild<T>(string childName, bool required, ref string errors) where T : class
            {
                DependencyObject child = GetTemplateChild(childName);
                ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", childName, child, required, ref errors);
                return child as T;
            }

            private static T GetTemplateChildResource<T>(FrameworkElement root, string resourceName, bool required, ref string errors) where T : class
            {
                object resource = root.Resources[resourceName];
                ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "resource", resourceName, resource, required, ref errors);
                return resource as T;
            }

            private static Storyboard GetTemplateChildResource(FrameworkElement root, string resourceName, bool required, ref string errors)
            {
                return GetTemplateChildResource<Storyboard>(root, resourceName, required, ref errors);
            }

            private void OnBeforeApplyTemplate()
            {
                // remove (set to null) the content
                // before the new visual tree is created
                if (_elementContentPresenter != null)
                { 
                    _elementContentPresenter.Content = null; 
                }
            }

            /// <summary>
            /// Does nothing before a template supplies a presenter. Otherwise it mirrors Content,
            /// or null while swapped out. Example: with _swappedOut true and Content "A", the
            /// presenter shows null; clearing the flag brings back "A".
            /// </summary>
            private void UpdateContentPresenter()
            {
                if (_elementContentPresenter != null)
                {
                    _elementContentPresenter.Content = _swappedOut ? null : Content;
                }
            }

            private void InitializeContentPresenterPart()
            {
                UpdateContentPresenter();
                // Binds with Source set to this item, so later changes to the item's
                // ContentTemplateSelector reach the presenter.
                _elementContentPresenter.SetBinding(
                    ContentPresenter.ContentTemplateSelectorProperty,
                    new System.Windows.Data.Binding("ContentTemplateSelector") { Source = this });
            }

            protected override void OnContentChanged(object oldContent, object newContent)
            {
                base.OnContentChanged(oldContent, newContent);
                // Keeps the presenter in sync with new Content while still respecting the
                // swapped-out flag.
                UpdateContentPresenter();
            }

            #endregion

            #region ** visual states

            // change visual states
            protected void ChangeVisualStateCommon(bool useTransitions)
            {
                // The three conditions exclude each other, so each call enters exactly one common
                // state. Disabled wins over ForceMouseOver. Example: enabled, IsMouseOver false,
                // ForceMouseOver true gives MouseOver; enabled with both false gives Normal.
                if (!this.IsEnabled)
                {
                    VisualStateHelper.GoToState(this, "Disabled", useTransitions);
                }
                if (this.IsEnabled && (this.IsMouseOver || ForceMouseOver))
                {
                    VisualStateHelper.GoToState(this, "MouseOver", useTransitions);
                }
                if (this.IsEnabled && !this.IsMouseOver && !ForceMouseOver)
                {
                    VisualStateHelper.GoToState(this, "Normal", useTransitions);
                }
            }

            /// <summary>
            /// Exactly one of Focused or Unfocused is entered, based on IsFocused.
            /// </summary>
            protected void ChangeVisualStateFocus(bool useTransitions)
            {
                if (!this.IsFocused) 
                {
                    VisualStateHelper.GoToState(this, "Unfocused", useTransitions);
                }
                if (this.IsFocused)
                {
                    VisualStateHelper.GoToState(this, "Focused", useTransitions);
                }
            }

            /// <summary>
            /// Exactly one of Selected or Unselected is entered, based on IsSelected.
            /// </summary>
            protected void ChangeVisualStateSelection(bool useTransitions)
            {
                if (!this.IsSelected)
                {
                    VisualStateHelper.GoToState(this, "Unselected", useTransitions);
                }
                if (this.IsSelected)
                {
                    VisualStateHelper.GoToState(this, "Selected", useTransitions);
                }
            }

            /// <summary>
            /// Sends changes of the inherited IsMouseOver and IsFocused properties to their
            /// handlers; other properties only get the base behavior.
            /// </summary>
            protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
            {
                base.OnPropertyChanged(e);
                if (e.Property == UIElement.IsMouseOverProperty)
                {
                    OnIsMouseOverPropertyChanged(this, e);
                    return;
                }
                if (e.Property == UIElement.IsFocusedProperty)
                {
                    OnIsFocusedPropertyChanged(this, e);
                }
            }

            #endregion

            #region ** IsSelected and IsSelectedChanged events

            /// <summary>
            /// Gets or sets a value that indicates whether the element is selected.
            /// </summary>
            public bool IsSelected
            {
                get { return (bool)GetValue(IsSelectedProperty); }
                set { SetValue(IsSelectedProperty, value); }
            }

            /// <summary>
            /// Identifies the <see cref="IsSelected"/> property.
            /// </summary>
            public static readonly DependencyProperty IsSelectedProperty =
                DependencyProperty.Register(
                    "IsSelected",
                    typeof(bool),
                    typeof(C1ComboBoxItem),
                    new PropertyMetadata(OnIsSelectedPropertyChanged));

            /// <summary>
            /// Updates the owning combo box first, then animates the selection state.
            /// </summary>
            private static void OnIsSelectedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                var item = d as C1ComboBoxItem;
                var oldValue = (bool)e.OldValue;
                item.OnIsSelectedChanged(oldValue);
                item.ChangeVisualStateSelection(true);
            }

            #endregion

            #region ** IsMouseOver

            /// <summary>
            /// Gates raising IsMouseOverChanged; the visual state is updated either way.
            /// </summary>
            private bool _throwIsMouseOverChanged = true;

            /// <summary>
            /// Occurs when the value of the <see cref="P:System.Windows.UIElement.IsMouseOver"/> property changes.
            /// </summary>
            public event EventHandler<PropertyChangedEventArgs<bool>> IsMouseOverChanged;

            /// <summary>
            /// Raises IsMouseOverChanged with the old and new values when handlers are attached,
            /// then animates the common state.
            /// </summary>
            private static void OnIsMouseOverPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                var item = d as C1ComboBoxItem;

                if (item.IsMouseOverChanged != null && item._throwIsMouseOverChanged)
                {
                    item.IsMouseOverChanged(item, new PropertyChangedEventArgs<bool>() { OldValue = (bool)e.OldValue, NewValue = (bool)e.NewValue });
                }

                item.ChangeVisualStateCommon(true);
            }

            #endregion

            /// <summary>
            /// Lets the item show the MouseOver state without the pointer over it; see
            /// ChangeVisualStateCommon.
            /// </summary>
            internal bool ForceMouseOver
            {
                get { return (bool)GetValue(ForceMouseOverProperty); }
                set { SetValue(ForceMouseOverProperty, value);; }
            }

            internal static readonly DependencyProperty ForceMouseOverProperty =
                DependencyProperty.Register(
                    "ForceMouseOver",
                    typeof(bool),
                    typeof(C1ComboBoxItem),
                    new PropertyMetadata(OnForceMouseOverPropertyChanged));

            /// <summary>
            /// Any change to ForceMouseOver re-evaluates the common state with transitions.
            /// </summary>
            private static void OnForceMouseOverPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                var item = d as C1ComboBoxItem;
                item.ChangeVisualStateCommon(true);
            }

            #region ** IsFocused

            /// <summary>
            /// Called from OnPropertyChanged when IsFocused changes, to animate the focus state.
            /// </summary>
            private static void OnIsFocusedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                var item = d as C1ComboBoxItem;
                item.ChangeVisualStateFocus(true);
            }

            #endregion

            #region ** SelectedBackground

            /// <summary>
            /// Gets or sets the brush used to paint background of the <see cref="C1ComboBoxItem"/>
            /// when it is selected.
            /// </summary>
            public Brush SelectedBackground
            {
                // Registered with null metadata, so its default is null and a change runs no
                // callback in this class.
                get { return (Brush)GetValue(SelectedBackgroundProperty); }
                set { SetValue(SelectedBackgroundProperty, value); }
            }

            /// <summary>
            /// Identifies the <see cref="SelectedBackground"/> property.
            /// </summary>
            public static readonly DependencyProperty SelectedBackgroundProperty =
                DependencyProperty.Register(
                    "SelectedBackground",
                    typeof(Brush),
                    typeof(C1ComboBoxItem),
                    null);

            #endregion

            #region ** MouseOverBrush

            /// <summary>
            /// Gets or sets the brush used to paint background of the <see cref="C1ComboBoxItem"/>
            /// when the mouse is over it.
            /// </summary>
            public Brush MouseOverBrush
            {
                // Registered with null metadata like SelectedBackground, so its default is null
                // and a change runs no callback in this class.
                get { return (Brush)GetValue(MouseOverBrushProperty); }
                set { SetValue(MouseOverBrushProperty, value); }
            }

            /// <summary>
            /// Identifies the <see cref="MouseOverBrush"/> property.
            /// </summary>
            public static readonly DependencyProperty MouseOverBrushProperty =
                DependencyProperty.Register(
                    "MouseOverBrush",
                    typeof(Brush),
                    typeof(C1ComboBoxItem),
                    null);

            #endregion
        }
        #endregion
    }

#endregion
