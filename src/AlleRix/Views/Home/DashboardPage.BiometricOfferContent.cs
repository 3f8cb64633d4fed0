/*
 * Builds the view shown for the biometric offer in code: a grid padded 24 at the sides and 15 on
 * top, with a fingerprint image in a fixed 110-unit first row and a wrapped, centred question
 * label in the star-sized second row that takes the remaining height.
 */
using CommunityToolkit.Mvvm.Messaging;
using AlleRix.Resources.Languages;
using Tally.Engage.Models;
using static AlleRix.Resources.Languages.AppResources;

namespace AlleRix.Views.Home;

public partial class DashboardPage
{
    private sealed partial class BiometricOfferContent
    {
        internal object LoadDataTemplate()
        {
            var grid = new Grid
            {
                Padding = new Thickness(24.0, 15.0, 24.0, 0.0),
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(110.0) },
                    new RowDefinition { Height = GridLength.Star }
                }
            };

            // No row is set, so the image falls into row 0, the 110-unit row.
            grid.Children.Add(new Image
            {
                Source = ImageSource.FromFile("finger_print.png"),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            });

            var label = new Label
            {
                Text = "Would you like to enable biometric authentication?",

                HorizontalTextAlignment = TextAlignment.Center,

                LineBreakMode = LineBreakMode.WordWrap,
            };
            Grid.SetRow(label, 1);

            // The label gets the shared style only when an application exists and the key is
            // found; otherwise it keeps default styling, and a resource that is not a Style yields
            // null.
            if (Application.Current != null &&
                Application.Current.Resources.TryGetValue("PopupContentLabelStyle", out var style))
            {
                label.Style = style as Style;
            }

            // Set as a local value, so it overrides any LineHeight the resource style supplies.
            label.LineHeight = 1.2;

            grid.Children.Add(label);

            return grid;
        }
    }
}
