/*
 * Marks an attached Entry invalid whenever its text is null or empty, rechecking on every
 * TextChanged, and ForceValid overrides the check. RefreshValidation reruns the handler with null
 * args against the Entry stored at attach time, and the handler ignores those args.
 */
using System.Diagnostics.CodeAnalysis;

namespace AlleRix
{
    class RequiredValidationBehavior : Behavior<Entry>
    {
        #region Private fields

        /// <summary>
        /// Set by OnAttachedTo and cleared by OnDetachingFrom. The handler casts it back to Entry
        /// when RefreshValidation passes it.
        /// </summary>
        private object _attachedEntry;

        #endregion

        #region Properties

        /// <summary>
        /// Defaults to true, so the field reads valid before any text change.
        /// </summary>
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

        #endregion

        #region Methods

        private void bindable_TextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = (Entry)sender;
            if (ForceValid)
            {
                IsValid = true;
            }
            else
            {
                // Whitespace-only text passes, because only null and empty strings are rejected.
                IsValid = !string.IsNullOrEmpty(entry.Text);
            }
        }

        public void RefreshValidation()
        {
            this.bindable_TextChanged(_attachedEntry, null);
        }

        protected override void OnAttachedTo(Entry bindable)
        {
            _attachedEntry = bindable;
            bindable.TextChanged += bindable_TextChanged;
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            _attachedEntry = null;
            bindable.TextChanged -= bindable_TextChanged;
        }

        #endregion
    }
}
