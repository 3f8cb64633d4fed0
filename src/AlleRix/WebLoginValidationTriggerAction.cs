/*
 * One-way converters for a login field: WebLoginValidationTriggerAction reports whether the
 * value's text is non-empty, and WebLoginValidationStyleTriggerAction turns a bool into one of the
 * two styles held by the shared boolToStyleRequired converter.
 */
namespace AlleRix
{
    public class WebLoginValidationTriggerAction : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool isValid = false;
            if (value != null)
            {
                // Whitespace-only text counts as valid, since only emptiness is tested.
                isValid = !String.IsNullOrEmpty(value.ToString());
            }

            return isValid;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class WebLoginValidationStyleTriggerAction : IValueConverter
    {
        /// <summary>
        /// The style converter is read from the second merged resource dictionary, so fewer
        /// dictionaries, a missing key or another type under that key throws here.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            //To maintain the theming.
            var templateStyle = (BooleanToObjectConverter<Style>)Application.Current.Resources.MergedDictionaries.ToList()[1]["boolToStyleRequired"];
            // The value must be a bool, and false picks FalseObject.
            if (!(bool)value)
            {
                return templateStyle.FalseObject;
            }
            else
            {
                return templateStyle.TrueObject;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
