/*
 * Compares the text of an attached Entry with CompareValue each time the Entry loses focus, and
 * publishes the outcome through the read-only bindable IsValid. OnAttachedTo stores the Entry and
 * subscribes OnLostFocus to Unfocused. OnDetachingFrom clears both, so RefreshValidation, which
 * reruns the comparison on the stored Entry, only works between attach and detach. Both strings
 * can be trimmed and lowercased before an exact equality check, and ForceValid turns a failed
 * match into valid.
 */
using System.Diagnostics.CodeAnalysis;

namespace AlleRix
{
    public class CompareStringBehavior : Behavior<Entry>
    {
        #region Private fields

        /// <summary>
        /// Holds the Entry so RefreshValidation can rerun the check without a focus event. It is
        /// set on attach and cleared on detach.
        /// </summary>
        private object _attachedEntry;
        private bool _ignoreCase;
        private bool _preventTrim;

        #endregion

        #region Properties

        /// <summary>
        /// IsValid defaults to true, so an untouched Entry reads valid until its first comparison.
        /// </summary>
        private static readonly BindablePropertyKey IsValidPropertyKey =
        BindableProperty.CreateReadOnly(nameof(IsValid), typeof(bool), typeof(CompareStringBehavior), true);

        public static readonly BindableProperty IsValidProperty =
            IsValidPropertyKey.BindableProperty;

        private static readonly BindablePropertyKey ForceValidPropertyKey =
        BindableProperty.CreateReadOnly(nameof(ForceValid), typeof(bool), typeof(CompareStringBehavior), default(bool));
        public static readonly BindableProperty ForceValidProperty =
            ForceValidPropertyKey.BindableProperty;
        public bool ForceValid
        {
            get { return (bool)GetValue(ForceValidProperty); }
            set 
            { 
                SetValue(ForceValidPropertyKey, value);
            }
        }

        public static BindableProperty CompareValueProperty = BindableProperty.Create(nameof(CompareValue), typeof(string), typeof(CompareStringBehavior), string.Empty, propertyChanged: null);
        public string CompareValue
        {
            get => (string)GetValue(CompareValueProperty);
            set => SetValue(CompareValueProperty, value);
        }

        /// <summary>
        /// IgnoreCase and PreventTrim are plain CLR properties, not bindable, so changing them does
        /// not revalidate until the next focus loss or RefreshValidation call.
        /// </summary>
        public bool IgnoreCase
        {
            get => _ignoreCase;
            set => _ignoreCase = value;
        }

        public bool PreventTrim
        {
            get => _preventTrim;
            set => _preventTrim = value;
        }

        public bool IsValid
        {
            get { return (bool)GetValue(IsValidProperty); }
            private set { SetValue(IsValidPropertyKey, value); }
        }

        #endregion

        #region Methods

        public void RefreshValidation()
        {
            // Passes null event args, which OnLostFocus never reads.
            this.OnLostFocus(_attachedEntry, null);
        }

        void OnLostFocus(object sender, FocusEventArgs e)
        {
            var entry = sender as Entry;

            // Null Text becomes empty, so an empty Entry matches the default empty CompareValue.
            string entryValue = string.IsNullOrEmpty(entry.Text) ? string.Empty : entry.Text;
            entryValue = this.PreventTrim ? entryValue : entryValue.Trim();
            // Example: with IgnoreCase on and PreventTrim off, an entry of " Abc " and a
            // CompareValue of "abc" both become "abc" and match.
            entryValue = IgnoreCase ? entryValue.ToLower() : entryValue;

            string compareValue = this.PreventTrim ? CompareValue : CompareValue.Trim();
            compareValue = IgnoreCase ? compareValue.ToLower() : compareValue;

            IsValid = entryValue == compareValue;
            // ForceValid is applied after the comparison, so it can turn a mismatch into valid but
            // never a match into invalid.
            IsValid = ForceValid || IsValid;
        }

        protected override void OnAttachedTo(Entry entry)
        {
            _attachedEntry = entry;
            entry.Unfocused += OnLostFocus;
            base.OnAttachedTo(entry);
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            _attachedEntry = null;
            entry.Unfocused -= OnLostFocus;
            base.OnDetachingFrom(entry);
        }

        #endregion
    }
}
