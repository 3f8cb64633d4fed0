/*
 * Copies the selected item of an attached Picker into the read-only SelectedItem and marks the
 * picker valid when an item is selected or ForceValid is set. The SelectedIndexChanged handler
 * copies Items[SelectedIndex] only when the index is in range. A cleared selection (index -1)
 * therefore leaves the previous SelectedItem, and with it a true IsValid, in place.
 * RefreshValidation reruns the handler on the picker stored at attach time.
 */
using System.Diagnostics.CodeAnalysis;

namespace AlleRix
{
    public class PickerBehavior : Behavior<Picker>
    {
        #region Private fields

        private Picker _attachedPicker;

        #endregion

        #region Properties

        /// <summary>
        /// This key is public, so code outside the class can set SelectedItem through it.
        /// </summary>
        public static readonly BindablePropertyKey SelectedItemPropertyKey =
            BindableProperty.CreateReadOnly(nameof(SelectedItem), typeof(string), typeof(PickerBehavior), default(string));

        public static readonly BindableProperty SelectedItemProperty =
            SelectedItemPropertyKey.BindableProperty;

        private static readonly BindablePropertyKey ForceValidPropertyKey =
            BindableProperty.CreateReadOnly(nameof(ForceValid), typeof(bool), typeof(WebLoginValidatorBehavior), default(bool));

        public static readonly BindableProperty ForceValidProperty =
            ForceValidPropertyKey.BindableProperty;

        public string SelectedItem
        {
            get { return (string)GetValue(SelectedItemProperty); }
            private set { SetValue(SelectedItemPropertyKey, value); }
        }

        private static readonly BindablePropertyKey IsValidPropertyKey =
            BindableProperty.CreateReadOnly(nameof(IsValid), typeof(bool), typeof(PickerBehavior), true);

        public static readonly BindableProperty IsValidProperty =
            IsValidPropertyKey.BindableProperty;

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

        void bindable_SelectedIndexChanged(object sender, EventArgs e)
        {
            var picker = (Picker)sender;

            // Guards against -1 (no selection) and any index past the end of Items.
            if (picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count)
            {
                SelectedItem = picker.Items[picker.SelectedIndex];
            }
            // Validity reads the stored SelectedItem, not the current index. When ForceValid is
            // set, the result is true whatever the selection.
            IsValid = ForceValid || !string.IsNullOrEmpty(SelectedItem);
        }

        public void RefreshValidation()
        {
            // The handler never reads its event args, so null is harmless.
            this.bindable_SelectedIndexChanged(_attachedPicker, null);
        }

        protected override void OnAttachedTo(Picker bindable)
        {
            _attachedPicker = bindable;
            bindable.SelectedIndexChanged += bindable_SelectedIndexChanged;
        }

        protected override void OnDetachingFrom(Picker bindable)
        {
            _attachedPicker = null;
            bindable.SelectedIndexChanged -= bindable_SelectedIndexChanged;
        }

        #endregion
    }
}
