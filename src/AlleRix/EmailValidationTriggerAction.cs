/*
 * One-way converter that returns whether the bound value's text matches the app's email pattern,
 * and treats a null value as valid.
 */
using System.Text.RegularExpressions;
using AlleRix.Constants;

namespace AlleRix
{
    public class EmailValidationTriggerAction : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool isValid = true;
            if (value != null)
            {
                // A match that runs longer than 250 ms throws RegexMatchTimeoutException, which is
                // not caught here.
                isValid = Regex.IsMatch(value.ToString(), AppConstants.EmailRegex, RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
            }
            return isValid;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
