/*
 * Builds a padded two-column footer grid with localized decline and accept buttons, wires their
 * clicks to the page's handlers, and looks up each button style first in the page's resources,
 * then in the application's.
 */
namespace AlleRix.Views.Home;

public partial class DashboardPage
{
    #region Methods

    #region Common Methods

    private object LoadDataTemplate()
    {
        var grid = new Grid { ColumnSpacing = 12, Padding = new Thickness(24) };
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

        var bioDecline = new Button { Text = AlleRix.Resources.Languages.AppResources.LogBioNo, Style = FindStyle("DeclineButtonStyle"), WidthRequest = 126, HeightRequest = 40 };
        bioDecline.Clicked += bioDecline_Clicked;
        // No column is set here, so the decline button stays in column 0, left of the accept
        // button.
        grid.Children.Add(bioDecline);

        var bioEnabled = new Button { Text = AlleRix.Resources.Languages.AppResources.LogBioYes, Style = FindStyle("AcceptButtonStyle"), WidthRequest = 126, HeightRequest = 40 };
        Grid.SetColumn(bioEnabled, 1);
        bioEnabled.Clicked += bioEnabled_Clicked;
        grid.Children.Add(bioEnabled);

        return grid;
    }

    private Style FindStyle(string key)
    {
        // A page-level style with the same key wins over an application-level one.
        if (Resources.TryGetValue(key, out var value)
            || (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value)))
        {
            return (Style)value;
        }

        // With neither dictionary holding the key, the button gets a null style.
        return null;
    }

    #endregion

    #endregion
}
