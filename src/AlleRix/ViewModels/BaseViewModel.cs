namespace AlleRix.ViewModels;

/// <summary>
/// Base of the app's view models: change notification through the MVVM toolkit.
/// </summary>
public partial class BaseViewModel : ObservableObject
{
}
