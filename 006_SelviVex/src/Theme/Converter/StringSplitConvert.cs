/*
 * Inserts a space after every two characters for display, and strips whitespace again on the way
 * back.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace SelviVex.Theme.Converter
{
    class StringSplitConvert : IValueConverter
    {
        public StringSplitConvert()
        {
           
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            // A value that is not a string becomes null, and null or empty text is returned
            // unchanged.
            string newval = value as string;

            if(!string.IsNullOrEmpty(newval))
            {
                int len = newval.Length;
                const int dwidth = 2;

                int k = 0;
                // k is the number of spaces, one fewer than the number of two-character groups.
                // "123456" has 3 groups and gets 2 spaces, giving "12 34 56". "12345" also has 3
                // groups, the last one short, and gets 2, giving "12 34 5".
                if (len % dwidth == 0)
                    k = len / dwidth - 1;
                else
                    k = len / dwidth;

                var newchars = new char[len + k];

                var charsStr = newval.ToCharArray();
                var index = 0;
                for (var i = 0; i < charsStr.Length; i++)
                {
                    if (i > 0 && i % dwidth == 0)
                    {
                        newchars[index] = ' ';
                        index++;

                    }

                    newchars[index] = charsStr[i];
                    index++;

                }

                newval = new string(newchars);
            }
        
            return newval;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return null;

            // Removes all spaces, tabs and line breaks, not only the spaces Convert added.
            return (value as string).Replace("\n", "")
                .Replace(" ", "").Replace("\t", "").Replace("\r", "");
        }
    }
}
