/*
 * Each time the page appears, it waits a second, slides the logo right and enlarges it together
 * over three seconds, then swaps the app's main page for the shell.
 */
using System.Threading.Tasks;
using Syncfusion.Maui.Expander;

namespace AlleRix.Views;

public partial class CustomSplashScreen : ContentPage
{
	public CustomSplashScreen()
	{
		InitializeComponent();

        this.Appearing += async (s, e) =>
        {
            await Task.Delay(1000);

            var translation = logoImage.TranslateTo(400d, 0d, 3000, Easing.Linear);
            var scaling = logoImage.ScaleTo(1.5, 3000, Easing.Linear);

            // Navigation waits until both three-second animations finish.
            await Task.WhenAll(translation, scaling);

            await NavigateToMainApplication();
        };
    }

    private async Task NavigateToMainApplication()
    {
        if (App.Current != null)
        {
            App.Current.MainPage = new AppShell();
        }
        else
        {
            Console.WriteLine("Application.Current is null");
        }
    }
}
