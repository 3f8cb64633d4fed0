/*
 * Tracks the minimum-length validity of an attached Entry on each text change and cuts the text
 * back when it exceeds MaxLength. EntryTextChanged sets IsValid to true when ForceValid is set, or
 * to the MinLength check otherwise, then calls EnforceMaxLength. That method drops one trailing
 * character and writes Text back, which raises TextChanged again, so the handler runs once more
 * with the shorter text.
 */
using System.Diagnostics.CodeAnalysis;

namespace AlleRix
{
    public class EntryLengthBehavior : Behavior<Entry>
    {
        #region Private fields

        private object _attachedEntry;

        #endregion

        #region Properties

        private static readonly BindablePropertyKey IsValidPropertyKey =
            BindableProperty.CreateReadOnly(nameof(IsValid), typeof(bool), typeof(RequiredValidationBehavior), true);

        public static readonly BindableProperty IsValidProperty =
            IsValidPropertyKey.BindableProperty;

        private static readonly BindablePropertyKey ForceValidPropertyKey =
            BindableProperty.CreateReadOnly(nameof(ForceValid), typeof(bool), typeof(WebLoginValidatorBehavior), default(bool));

        public static readonly BindableProperty ForceValidProperty =
            ForceValidPropertyKey.BindableProperty;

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

        /// <summary>
        /// The default of 0 disables the check.
        /// </summary>
        public int MaxLength { get; set; }

        public int MinLength { get; set; }

        #endregion

        #region Methods

        private void EntryTextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = (Entry)sender;

            // ForceValid skips the length check, but MaxLength is still enforced below.
            if (ForceValid)
            {
                IsValid = true;
            }
            else
            {
                this.IsValid = IsMinLengthValid(entry);
            }

            this.EnforceMaxLength(entry);
        }

        private bool IsMinLengthValid(Entry entry)
        {
            if (MinLength > 0)
            {
                // When Text is null, the int? length is null and >= gives false, so an empty Entry
                // fails when MinLength is positive. With MinLength 3, "ab" fails and "abc" passes.
                return entry?.Text?.Length >= MinLength;
            }
            return true;
        }

        /// <summary>
        /// A MaxLength of 0 or less disables the check, as MinLength does.
        /// </summary>
        private void EnforceMaxLength(Entry entry)
        {
            if (MaxLength > 0 && entry.Text?.Length > MaxLength)
            {
                string entryText = entry.Text;
                // Only one character goes per call. Example: with MaxLength 5, a pasted
                // 7-character string becomes 6 characters, the Text write fires TextChanged again,
                // and that pass leaves 5.
                entryText = entryText.Remove(entryText.Length - 1); // remove last char
                entry.Text = entryText;
            }
        }

        protected override void OnAttachedTo(Entry bindable)
        {
            _attachedEntry = bindable;
            bindable.TextChanged += EntryTextChanged;
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            _attachedEntry = null;
            bindable.TextChanged -= EntryTextChanged;
        }

        #endregion
    }
}
