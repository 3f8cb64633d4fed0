/*
 * Builds a data template showing a fingerprint image, an "OR" label and a face image side by side,
 * centered inside a grid. The label's style and color come from a lookup that checks the page's
 * resources before the application's.
 */
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Microsoft.Maui.Graphics;
using Microsoft.Extensions.DependencyInjection;

namespace AlleRix.Views.Account
{
    public partial class LoginPage : ContentPage
    {
        private DataTemplate CreateBiometricOptionsTemplate()
        {
            // The lambda runs each time the template is instantiated, so every use gets its own
            // new set of controls rather than shared ones.
            return new DataTemplate(() =>
            {
                var fingerPrintImage = new Image
                {
                    Source = ImageSource.FromFile("finger_print.png"),
                    HeightRequest = 45,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center
                };

                var orLabel = new Label
                {
                    Text = "OR",
                    Style = (Style)GetStaticResource("SmallLabelStyle"),
                    TextColor = (Color)GetStaticResource("SecondaryThemeLight")
                };

                var faceIdImage = new Image
                {
                    Source = ImageSource.FromFile("face_id.png"),
                    HeightRequest = 55,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center
                };

                var optionsLayout = new HorizontalStackLayout
                {
                    Padding = new Thickness(5, 0, 5, 0),
                    Spacing = 10,
                    Children = { fingerPrintImage, orLabel, faceIdImage }
                };
                Grid.SetColumn(optionsLayout, 1);

                var grid = new Grid
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Children = { optionsLayout }
                };

                return grid;
            });
        }

        /// <summary>
        /// Searches the page's resources first, so a page-level entry overrides an
        /// application-level entry with the same key.
        /// </summary>
        private object GetStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;

            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;

            // Reached when neither dictionary holds the key, or when there is no current
            // application.
            return null;
        }
    }
}
