/*
 * Shows the element when the bound value equals the converter parameter and hides it with Hidden
 * otherwise. IsReserve inverts the test.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace SelviVex.Theme.Converter
{
    public class EqualToVisibleConverter : IValueConverter
    {
        public EqualToVisibleConverter()
        {
            IsReserve = false;
        }

        public bool IsReserve { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool flag = false;
            if (value != null && parameter != null)
            {
                flag = value.Equals(parameter);
                if (!flag)
                {
                    // Falls back to comparing text, so an enum value matches a XAML string
                    // parameter of the same name, and the int 5 matches "5".
                    flag = value.ToString() == parameter.ToString();
                }
            }
            else
            {
                // When only one side is null this is false; only two nulls count as equal.
                flag = value == parameter;
            }

            if (IsReserve)
                flag = !flag;

            if (flag)
            {
                return Visibility.Visible;
            }
            else
            {
                return Visibility.Hidden;
            }
            
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
