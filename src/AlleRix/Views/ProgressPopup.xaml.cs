/*
 * Toggles the IsOpen flag of the ProgressIndicator element: Show sets it true, and Hide sets it
 * false.
 */
using Syncfusion.Maui.Popup;

namespace AlleRix.Views;

public partial class ProgressPopup : Microsoft.Maui.Controls.ContentView
{
    public ProgressPopup()
	{
		InitializeComponent();
	}

    public void Show()
    {
        ProgressIndicator.IsOpen = true;
    }

    public void Hide()
    {
        ProgressIndicator.IsOpen = false;
    }
}
