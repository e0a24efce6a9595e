/*
 * Maps a bound value to Visibility: an int counts as true when above zero, and any other value is
 * true only if its text parses as a bool. IsReverse flips the result before Visible or Collapsed
 * is picked.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Update.Theme.Converter
{
    /// <summary>
    /// 判断是否并返回Visibility，然后加载相应的控件
    /// </summary>
    public class BoolToVisibility : IValueConverter
    {
        public BoolToVisibility()
        {
            IsReverse = false;
        }
        public bool IsReverse { get; set; }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var visible = false;
            if (value != null)
            {
                if (value is int)
                {
                    //对于int类型属性添加一个转换，大于0返回True，小于等于0返回False
                    visible = (int)value > 0;
                }
                else
                {
                    // bool.TryParse ignores case, so "True" and "false" both work. Text such as
                    // "yes" or "1.5" leaves visible false, which gives Collapsed.
                    bool.TryParse(value.ToString(), out visible);
                }
            }
            if (IsReverse)
            {
                visible = !visible;
            }
            return visible ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }
            if (Enum.TryParse(value.ToString(), out Visibility result))
            {
                // Only Collapsed maps back to false, so Visible and Hidden both give true.
                // IsReverse is not applied on the way back.
                return result == Visibility.Collapsed ? false : true;
            }
            else
            {
                return null;
            }
        }
    }
}
