/*
 * Maps a grid group key to the header text shown for it: rows of the two attendance row types give
 * their GroupTitle, null stays null, and any other value becomes its ToString() text.
 */
using System;
using static PelvoFen.Views.AttendanceReport;
using Xamarin.Forms;

namespace PelvoFen.Converters
{
    public class GroupDateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The type checks run before the null check; a null value fails both pattern matches
            // and reaches the null return.
            if (value is NoClockInRow nc) return nc.GroupTitle;
            if (value is NoClockOutRow no) return no.GroupTitle;
            if (value == null) return null;
            return value.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
