/*
 * Picks a culture name from the default Java locale: Arabic gives ar-AE, and any other language
 * gives en-GB.
 */
namespace AlleRix
{
    public class Localize
    {
        public string GetCurrent()
        {
            if (Java.Util.Locale.Default.Language.Replace("_", "-") == "ar")
            {
                return "ar-AE";
            }
            else
            {
                return "en-GB";
            }

        }
    }
}
