/*
 * WPF binding converter that shows an element when the bound value equals the converter parameter.
 * IsReserve reverses the result, and converting back is unsupported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Update.Theme.Converter
{
    public class EqualToVisibleConverter : IValueConverter
    {
        public EqualToVisibleConverter()
        {
            IsReserve = false;
        }

        public bool IsReserve
        {
            get; set;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool result = false;
            if (value != null && parameter != null)
            {
                result = value.Equals(parameter);
                if (!result)
                {
                    // Falls back to comparing text, so an enum value matches a parameter string
                    // holding its name, such as UpdateType.Auto and "Auto".
                    result = value.ToString() == parameter.ToString();
                }
            }
            else
            {
                // If both are null the element is shown; if only one is null it is hidden.
                result = value == parameter;
            }

            if (IsReserve)
            {
                result = !result;
            }
            return result ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
