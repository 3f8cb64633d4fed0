/*
 * Formats an attached Entry against Mask as the user types, judges whether it is complete when the
 * Entry loses focus, and exposes the result through the read-only IsValid. OnEntryTextChanged
 * rebuilds the text one mask position at a time in a list of one-character strings. It inserts
 * literal mask characters, blanks placeholder slots that hold the wrong kind of character, and
 * writes the joined, trimmed result back to Text. OnLostFocus only checks that the length equals
 * Mask's length. RefreshValidation calls both handlers with null args; with null args the
 * formatting loop is skipped and only Text is rewritten.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;

namespace AlleRix
{
    class MaskEntryValidatorBehavior : Behavior<Entry>
    {
        #region Private fields

        private object _attachedEntry;
        /// <summary>
        /// Defaults are '9' for a digit, 'X' for a letter and '*' for any character. Any other mask
        /// character is a literal.
        /// </summary>
        private char _numericPlaceholder = '9';
        private char _letterPlaceholder = 'X';
        private char _anyCharPlaceholder = '*';

        #endregion

        #region Properties

        private static readonly BindablePropertyKey IsValidPropertyKey =
            BindableProperty.CreateReadOnly(nameof(IsValid), typeof(bool), typeof(MaskEntryValidatorBehavior), true);

        public static readonly BindableProperty IsValidProperty =
            IsValidPropertyKey.BindableProperty;

        public bool IsValid
        {
            get { return (bool)GetValue(IsValidProperty); }
            private set { SetValue(IsValidPropertyKey, value); }
        }

        public string Mask { get; set; }

        public bool IgnoreEmpty { get; set; }

        public char NumericPlaceholder
        {
            get => _numericPlaceholder;
            set => _numericPlaceholder = value;
        }

        public char LetterPlaceholder
        {
            get => _letterPlaceholder;
            set => _letterPlaceholder = value;
        }

        public char AnyCharPlaceholder
        {
            get => _anyCharPlaceholder;
            set => _anyCharPlaceholder = value;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Reformats while the text grows. Literal mask characters are filled in or shifted into
        /// place, and placeholder positions keep only characters of their kind. With mask
        /// "99-99", typing "12" gives "12-", and "123" gives "12-3".
        /// </summary>
        void OnEntryTextChanged(object sender, TextChangedEventArgs args)
        {
            // Built on each call, so changed placeholder properties take effect at the next edit.
            var placeholders = new List<char>() { NumericPlaceholder, LetterPlaceholder, AnyCharPlaceholder };
            var entry = sender as Entry;
            var newValue = entry.Text ?? "";

            // When IgnoreEmpty is set, an empty field is valid and left unformatted.
            if (IgnoreEmpty && string.IsNullOrEmpty(newValue))
            {
                IsValid = true;
                return;
            }

            // Each character becomes its own string, so a slot can be blanked to "" or have a
            // literal inserted before it while indexes still line up with Mask.
            var newValueValues = newValue.ToCharArray().Select(c => c.ToString()).ToList();

            if (args != null)
            {
                // Formatting runs only when the text did not get shorter, so deleting a character,
                // literal included, is not undone by putting it back.
                if (args.OldTextValue == null || args.OldTextValue.Length <= args.NewTextValue.Length)
                {
                    for (int i = 0; i < Mask.Length; i++)
                    {
                        char charInMaskValue = Mask[i];

                        if (placeholders.IndexOf(charInMaskValue) == -1)
                        {
                            // Pads with empty slots up to index i so a literal can be written past
                            // the current end.
                            if (i >= newValueValues.Count)
                            {
                                var values = Enumerable.Repeat("", i - newValueValues.Count + 1).ToList();
                                newValueValues.AddRange(values);
                            }

                            if (charInMaskValue.ToString() != newValueValues[i])
                            {
                                // A letter or empty slot is overwritten by the literal. Any other
                                // character is pushed right by inserting the literal before it.
                                // With mask "99-99", a letter typed at index 2 is replaced by "-".
                                if (Regex.IsMatch(newValueValues[i], "^[a-zA-Z]+$") || string.IsNullOrEmpty(newValueValues[i]))
                                {
                                    newValueValues[i] = charInMaskValue.ToString();
                                }
                                else
                                {
                                    newValueValues.Insert(i, charInMaskValue.ToString());
                                }
                            }
                        }
                        else
                        {
                            if (i >= newValueValues.Count)
                            {
                                var values = Enumerable.Repeat("", i - newValueValues.Count + 1).ToList();
                                newValueValues.AddRange(values);
                            }

                            // The numeric placeholder keeps digits, the letter placeholder letters,
                            // and the any-character placeholder whatever was typed.
                            int number;
                            // Empty padding slots fail both tests and stay empty. The
                            // any-character placeholder never blanks a slot.
                            if (charInMaskValue == NumericPlaceholder ? !int.TryParse(newValueValues[i], out number)
                                : charInMaskValue == LetterPlaceholder && !Regex.IsMatch(newValueValues[i], "^[a-zA-Z]+$"))
                            {
                                // The slot stays in the list, so later positions still line up
                                // with Mask. The empty string adds nothing on Join, so the
                                // rejected character drops out of the text.
                                newValueValues[i] = "";
                            }
                        }
                    }

                    // Characters beyond the mask's end are dropped. With mask "99-99", "12-345"
                    // becomes "12-34".
                    if (newValueValues.Count > Mask.Length)
                    {
                        newValueValues.RemoveRange(Mask.Length, newValueValues.Count - Mask.Length);
                    }
                }
            }

            var value = string.Join("", newValueValues);
            // Trim strips leading and trailing whitespace. When the result differs from the
            // current Text, the write raises TextChanged and this method runs again on the
            // formatted value.
            entry.Text = value.Trim();
        }

        public void RefreshValidation()
        {
            this.OnEntryTextChanged(_attachedEntry, null);
            this.OnLostFocus(_attachedEntry, null);
        }

        void OnLostFocus(object sender, FocusEventArgs e)
        {
            var entry = sender as Entry;
            string entryValue = entry.Text;

            // With a blank Mask, IsValid is not changed here.
            if (!string.IsNullOrWhiteSpace(Mask))
            {
                // Only the length is compared, because characters were filtered while typing. Null
                // text fails through the null-conditional length.
                if (entryValue?.Length == Mask.Length)
                {
                    IsValid = true;
                    // Once a complete value is seen, the Entry's MaxLength is capped at the mask
                    // length.
                    entry.MaxLength = Mask.Length;
                }
                else
                {
                    IsValid = false;
                }
            }

            // Checked after the mask test, so it overrides a length failure for empty text.
            if (IgnoreEmpty && string.IsNullOrEmpty(entryValue))
            {
                IsValid = true;
            }
        }

        protected override void OnAttachedTo(Entry entry)
        {
            _attachedEntry = entry;
            entry.TextChanged += OnEntryTextChanged;
            entry.Unfocused += OnLostFocus;
            base.OnAttachedTo(entry);
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            _attachedEntry = null;
            entry.TextChanged -= OnEntryTextChanged;
            entry.Unfocused -= OnLostFocus;
            base.OnDetachingFrom(entry);
        }

        #endregion
    }
}
