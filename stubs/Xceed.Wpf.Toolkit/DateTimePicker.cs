// Stand-in for Xceed.Wpf.Toolkit.DateTimePicker (Xceed WPF toolkit): a text box that reads and shows a date and time as Value.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// Unlike the Xceed control, which is built on an up-down spinner with a drop-down calendar,
    /// this stub is a plain TextBox edited only as text.
    /// </summary>
    public class DateTimePicker : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(DateTime?), typeof(DateTimePicker),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        private bool mUpdatingText;

        public DateTime? Value
        {
            get { return (DateTime?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (mUpdatingText)
            {
                return;
            }
            DateTime parsed;
            if (string.IsNullOrWhiteSpace(Text))
            {
                Value = null;
            }
            else if (DateTime.TryParse(Text, CultureInfo.CurrentCulture, DateTimeStyles.None, out parsed))
            {
                Value = parsed;
            }
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DateTimePicker picker = (DateTimePicker)d;
            DateTime? value = (DateTime?)e.NewValue;
            picker.mUpdatingText = true;
            picker.Text = value.HasValue ? value.Value.ToString("G", CultureInfo.CurrentCulture) : string.Empty;
            picker.mUpdatingText = false;
        }
    }
}
