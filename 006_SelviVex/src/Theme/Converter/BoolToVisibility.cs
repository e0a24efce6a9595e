/*
 * Maps a truthy value to Visibility.Visible and anything else to Hidden, which keeps the element's
 * layout space. IsReverse swaps the two results.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace SelviVex.Theme.Converter
{
    public class BoolToVisibility : IValueConverter
    {
        public BoolToVisibility()
        {
            IsReverse = false;
        }

        public bool IsReverse { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool visbool=false;
            if (value != null)
            {
                if(value is int)
                {
                    // Integers count as true only when positive, so both 0 and -1 hide the
                    // element.
                    visbool = (int)value > 0;
                }
                else
                {
                    // Other values go through their text. "True" or "false" parse in any letter
                    // case, and anything that cannot be parsed stays false.
                    bool.TryParse(value.ToString(), out visbool);
                }
            }

            if (IsReverse)
            {
                visbool = !visbool;
            }
            
           
            if(visbool)
            {
                return Visibility.Visible;
            }
            
            return Visibility.Hidden;
        }

        

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            
            if(value==null)
            {
                return null;
            }


            if(!Enum.TryParse(value.ToString(),out Visibility visibility))
            {
                return null;
            }
            
            // Only Hidden maps back to false. Visible and Collapsed both give true, and IsReverse
            // is not applied here.
            return visibility == Visibility.Hidden ? false : true;
        }
    }
}
