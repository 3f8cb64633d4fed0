/*
 * Tracks whether an Entry holds text: attaching subscribes to TextChanged, each change sets
 * IsValid to whether the new text is non-empty, and detaching unsubscribes. IsValid starts true,
 * so the field counts as valid before any typing, and only this class can set it.
 */
namespace AlleRix
{
    public class WebLoginValidatorBehavior : Behavior<Entry>
    {
        private static readonly BindablePropertyKey IsValidPropertyKey = BindableProperty.CreateReadOnly("IsValid", typeof(bool), typeof(WebLoginValidatorBehavior), true);
        /// <summary>
        /// ForceValid is registered read-only, but its public setter writes through the key, so
        /// code can still set it.
        /// </summary>
        private static readonly BindablePropertyKey ForceValidPropertyKey = BindableProperty.CreateReadOnly("ForceValid", typeof(bool), typeof(WebLoginValidatorBehavior), false);

        public static readonly BindableProperty IsValidProperty = IsValidPropertyKey.BindableProperty;

        public static readonly BindableProperty ForceValidProperty = ForceValidPropertyKey.BindableProperty;

        public bool IsValid
        {
            get { return (bool)GetValue(IsValidProperty); }
            private set { SetValue(IsValidPropertyKey, value); }
        }

        public bool ForceValid
        {
            get { return (bool)GetValue(ForceValidProperty); }
            set { SetValue(ForceValidPropertyKey, value); }
        }

        protected override void OnAttachedTo(Entry bindable)
        {
            bindable.TextChanged += HandleTextChanged;
        }

        private void HandleTextChanged(object sender, TextChangedEventArgs e)
        {
            // Setting ForceValid does not recompute IsValid; it takes effect at the next text
            // change.
            if (this.ForceValid)
            {
                IsValid = true;
                return;
            }
            IsValid = !string.IsNullOrEmpty(e.NewTextValue);
           
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.TextChanged -= HandleTextChanged;
        }
    }
}
