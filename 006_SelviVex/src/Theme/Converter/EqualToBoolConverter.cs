using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace SelviVex.Theme.Converter
{
    public class EqualToBoolConverter : IValueConverter
    {
        public EqualToBoolConverter()
        {
            IsReserve = false;
        }

        public bool IsReserve { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool flag = false;
            // Two nulls count as equal. A single null never equals anything.
            if (value == null && parameter == null)
            {
                flag = true;
            }
            else if(value!=null && parameter != null)
            {
                // Equals depends on type, so an int 1 does not match a ConverterParameter given as
                // the string "1".
                flag = value.Equals(parameter);
            }
            else
            {
                flag = false;
            }

            if (IsReserve)
                flag=!flag;
            
            return flag;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only the state that Convert gives for an equal value writes the parameter back; the
            // other state, such as a radio button unchecked by another in its group, writes nothing.
            return Equals(value, !IsReserve) ? parameter : Binding.DoNothing;
        }
    }
}
