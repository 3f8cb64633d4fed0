/*
 * Binding converters: the generic one picks one of two configured objects for a bool and maps back
 * by equality with TrueObject, while MultiTriggerConverter reports whether an int is positive and
 * works one way only.
 */
using System.Globalization;

namespace AlleRix
{
    internal class BooleanToObjectConverter<T> : IValueConverter
    {
        public T FalseObject { get; set; }
        public T TrueObject { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (bool)value ? this.TrueObject : this.FalseObject;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value throws, and any value not equal to TrueObject, FalseObject included,
            // gives false.
            return ((T)value).Equals(this.TrueObject);
        }
    }

    public class MultiTriggerConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // For example 3 gives true, 0 or -2 give false, and a value that is not an int throws
            // on the cast.
            if ((int)value > 0)
            {
                return true;
            }
            else
                return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
