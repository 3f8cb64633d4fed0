/*
 * Two one-way converters that reduce a bound value to a bool for triggers: PickerTriggerAction
 * checks that a selected lookup value carries a code, and DateValidationTriggerAction checks only
 * that a value is present.
 */
using Tally.Engage.Models.Core;

namespace AlleRix
{
    public class PickerTriggerAction : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                // A value that is not a LookupValueDisplay throws on the cast, and a null or empty
                // Code gives false.
                if (!string.IsNullOrEmpty(((LookupValueDisplay)value).Code))
                {
                    return true;
                }
                else
                    return false;
            }
            else
                return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class DateValidationTriggerAction : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
               
                    // Any non-null value gives true; its content is not inspected.
                    return true;
                
            }
            else
                return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
