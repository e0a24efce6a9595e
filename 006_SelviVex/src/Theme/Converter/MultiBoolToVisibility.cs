/*
 * Combines several bound values into one Visibility. ConvertType 1 needs every value to match and
 * 2 needs at least one. The value to match is true, or false when IsReverse is set, and any value
 * that is not a bool counts as false.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace SelviVex.Theme.Converter
{
    public class MultiBoolToVisibility : IMultiValueConverter
    {
        public int ConvertType { get; set; }

        public bool IsReverse { get; set; }

        /// <summary>
        /// values true visible
        /// </summary>
        /// <param name="values"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var bools = GetBoolValues(values);

            var checkVal = !this.IsReverse; 

            bool flag;
            switch(this.ConvertType)
            {
                // All return true 
                case 1:
                    // With no values, All is true, so type 1 shows the element and type 2 hides
                    // it. Example: {true, false} with IsReverse false gives Hidden here and
                    // Visible under type 2.
                    flag = bools.All(m => m == checkVal);
                    break;

                case 2:
                    flag=bools.Any(m=>m==checkVal);
                    break;

                default:
                    // Any other ConvertType, including the default 0, throws.
                    throw new NotSupportedException("converttype error");
            }

         
            return flag ? Visibility.Visible : Visibility.Hidden;
        
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        private IEnumerable<bool> GetBoolValues(object[] values)
        {
            foreach(var value in values)
            {
                if (value is bool boolValue)
                {
                    yield return boolValue;
                }
                else
                {
                    // Null, UnsetValue or a value of any other type counts as false.
                    yield return false;
                }
            }
        }
    }
}
