using AlleRix.Resources.Languages;
using Color = Microsoft.Maui.Graphics.Color;

namespace AlleRix.Views.Home;

public partial class DashboardPage : ContentPage
{
}
