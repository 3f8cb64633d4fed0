namespace AlleRix
{
    /// <summary>
    /// Holds a culture code along with its language and country parts. The setters are internal, so
    /// only this assembly can fill them.
    /// </summary>
    public sealed class LocaleItemWithCultureCode
    {
        public string CultureCode { get; internal set; }
        /// <summary>
        /// two-letter language code as defined by ISO 639-1. For example, "en" for English.
        /// </summary>
        public string LanguageCode { get; internal set; }
        /// <summary>
        /// two-letter country/region code as defined by ISO 3166-1. For example, "US" for the United States.
        /// </summary>
        public string CountryCode { get; internal set; }
    }

}
