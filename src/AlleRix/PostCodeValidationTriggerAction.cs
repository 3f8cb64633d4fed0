/*
 * One-way converters that test only the length of the bound value's text:
 * PostCodeValidationTriggerAction wants exactly four characters and MobileValidationTriggerAction
 * exactly nine, and a null value is invalid for both.
 */
namespace AlleRix
{
    public class PostCodeValidationTriggerAction : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool isValid = false;
            if (value != null)
            {
                // E.g. 1234 gives true, while 123 or 12345 give false; the characters are not
                // checked, so abcd also passes.
                isValid = value.ToString().Length == 4;
            }
            return isValid;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            throw new NotSupportedException();
        }
    }

    public class MobileValidationTriggerAction : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool isValid = false;
            if (value != null)
            {
                // E.g. 123456789 gives true, while ten characters give false.
                isValid = value.ToString().Length == 9;
            }
            return isValid;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            throw new NotSupportedException();
        }
    }
}
