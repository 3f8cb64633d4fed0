/*
 * Static properties that read and write Preferences under a key equal to the property's own name,
 * and return a fixed default when that key is absent. Renaming a property therefore changes its
 * key and leaves the old stored value unread.
 */
namespace AlleRix
{
    /// <summary>
    /// App settings kept in Preferences, so they survive a restart of the app.
    /// </summary>
    public static class Settings
    {
        public static string SelectedId
        {
            get => Preferences.Default.Get(nameof(SelectedId), string.Empty);
            set => Preferences.Default.Set(nameof(SelectedId), value);
        }

        public static string SelectedAccount
        {
            get => Preferences.Default.Get(nameof(SelectedAccount), string.Empty);
            set => Preferences.Default.Set(nameof(SelectedAccount), value);
        }

        public static int NumberOfLinkedAccounts
        {
            // Defaults to 0 when no count has been stored yet.
            get => Preferences.Default.Get(nameof(NumberOfLinkedAccounts), 0);
            set => Preferences.Default.Set(nameof(NumberOfLinkedAccounts), value);
        }

        public static string TotalAccountDue
        {
            // The default is the text "0" rather than an empty string, so a read before any save
            // still yields a numeric string.
            get => Preferences.Default.Get(nameof(TotalAccountDue), "0");
            set => Preferences.Default.Set(nameof(TotalAccountDue), value);
        }

        public static string BillingContactName
        {
            get => Preferences.Default.Get(nameof(BillingContactName), string.Empty);
            set => Preferences.Default.Set(nameof(BillingContactName), value);
        }

        public static string CustomLanguageCode
        {
            get => Preferences.Default.Get(nameof(CustomLanguageCode), string.Empty);
            set => Preferences.Default.Set(nameof(CustomLanguageCode), value);
        }

        /// <summary>
        /// The device's id, read once and then kept.
        /// </summary>
        public static string DeviceReference
        {
            get
            {
                // On the first read the id from GetDeviceInfo is saved, so later reads return the
                // stored value instead of asking the device again. There is no setter, so this
                // class never replaces the stored id.
                if (!Preferences.Default.ContainsKey(nameof(DeviceReference)))
                    Preferences.Default.Set(nameof(DeviceReference), new GetDeviceInfo().GetDeviceID());
                return Preferences.Default.Get(nameof(DeviceReference), string.Empty);
            }
        }
    }
}
