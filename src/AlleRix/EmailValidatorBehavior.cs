/*
 * Checks an attached Entry against AppConstants.EmailRegex, matched case-insensitively with a 250
 * ms timeout, and exposes the result through the read-only IsValid. When TriggerOnUnfocus is
 * false, each text change reruns the match. When it is true, text changes only mark an emptied
 * field valid, and the full match runs on Unfocused and Completed. In every handler, empty text
 * counts as valid when IsEmptyValid is set. RefreshValidation replays the text-changed path with
 * null args against the Entry stored at attach time.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;
using AlleRix.Constants;

namespace AlleRix
{
    public class EmailValidatorBehavior : Behavior<Entry>
    {
        #region Private fields

        /// <summary>
        /// Stored as object so RefreshValidation can pass it as the sender. It is cleared on
        /// detach.
        /// </summary>
        private object _attachedEntry;

        #endregion

        #region Properties

        private static readonly BindablePropertyKey IsValidPropertyKey =
            BindableProperty.CreateReadOnly(nameof(IsValid), typeof(bool), typeof(EmailValidatorBehavior), true);

        public static readonly BindableProperty IsValidProperty =
            IsValidPropertyKey.BindableProperty;

        public bool IsValid
        {
            get { return (bool)GetValue(IsValidProperty); }
            private set { SetValue(IsValidPropertyKey, value); }
        }

        /// <summary>
        /// When true, IsValid stays unchanged while typing unless the field is emptied, and the
        /// regex runs only on Unfocused and Completed.
        /// </summary>
        public bool TriggerOnUnfocus { get; set; }

        public bool IsEmptyValid { get; set; }

        #endregion

        #region Methods

        void HandleTextChanged(object sender, TextChangedEventArgs e)
        {

            if (e != null)
            {
                if (!TriggerOnUnfocus)
                {
                    // Live mode: null new text is matched as empty, and an empty field also passes
                    // when IsEmptyValid is set. A match that runs past 250 ms throws
                    // RegexMatchTimeoutException instead of returning false.
                    IsValid = (Regex.IsMatch(e.NewTextValue ?? "", AppConstants.EmailRegex, RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250)))
                        || (IsEmptyValid && string.IsNullOrEmpty(((Entry)sender).Text));
                }
                else
                {
                    // Deferred mode only ever sets true here. A non-empty edit keeps the previous
                    // result until focus leaves or Completed fires.
                    if (string.IsNullOrEmpty(e.NewTextValue) && IsEmptyValid)
                    {
                        IsValid = true;
                    }
                }
            }
            else // In case of calling HandleTextChanged with sender parameter and null e
            {
                if (!TriggerOnUnfocus)
                {
                    // Null Text becomes "" so Regex.IsMatch always gets a non-null input.
                    string senderText = ((Entry)sender)?.Text != null ? ((Entry)sender)?.Text : "";
                    IsValid = (Regex.IsMatch(senderText, AppConstants.EmailRegex, RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250)))
                        || (IsEmptyValid && string.IsNullOrEmpty(senderText));
                }
                else
                {
                    if (string.IsNullOrEmpty(((Entry)sender).Text) && IsEmptyValid)
                    {
                        IsValid = true;
                    }
                }
            }
        }

        private void EntryUnfocused(object sender, FocusEventArgs e)
        {
            // Empty text that is allowed counts as valid at once, whatever TriggerOnUnfocus is set
            // to.
            if (string.IsNullOrEmpty(((Entry)sender)?.Text) && IsEmptyValid)
            {
                IsValid = true;
            }
            else
            {
                // In live mode nothing happens on unfocus, because HandleTextChanged has already
                // set IsValid.
                if (TriggerOnUnfocus)
                {
                    IsValid = Regex.IsMatch(((Entry)sender).Text ?? "", AppConstants.EmailRegex, RegexOptions.IgnoreCase,
                                  TimeSpan.FromMilliseconds(250))
                              || (IsEmptyValid && string.IsNullOrEmpty(((Entry)sender).Text));
                }
            }
        }

        /// <summary>
        /// Same logic as EntryUnfocused, so pressing return validates without leaving the field.
        /// </summary>
        private void EntryCompleted(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(((Entry)sender)?.Text) && IsEmptyValid)
            {
                IsValid = true;
            }
            else
            {
                if (TriggerOnUnfocus)
                {
                    IsValid = Regex.IsMatch(((Entry)sender).Text ?? "", AppConstants.EmailRegex, RegexOptions.IgnoreCase,
                            TimeSpan.FromMilliseconds(250))
                        || (IsEmptyValid && string.IsNullOrEmpty(((Entry)sender).Text));
                }
            }
        }

        protected override void OnAttachedTo(Entry bindable)
        {
            _attachedEntry = bindable;
            bindable.TextChanged += HandleTextChanged;
            bindable.Unfocused += EntryUnfocused;
            bindable.Completed += EntryCompleted;
        }

        public void RefreshValidation()
        {
            this.HandleTextChanged(_attachedEntry, null);
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            _attachedEntry = null;
            bindable.TextChanged -= HandleTextChanged;
            bindable.Unfocused -= EntryUnfocused;
            bindable.Completed -= EntryCompleted;
        }

        #endregion
    }
}
