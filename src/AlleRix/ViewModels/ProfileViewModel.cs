/*
 * Holds whether the profile can be edited. The constructor sets the starting value, EditCommand
 * turns editing on, and every set of Editable raises a change notification, even when the value is
 * unchanged.
 */
using System.Windows.Input;
using Microsoft.Maui;
namespace AlleRix.ViewModels;

public class ProfileViewModel : BaseViewModel
{
    #region Properties
    public ICommand EditCommand { get; private set; }

    private bool _editable;

    public bool Editable
    {
        get => _editable;
        set
        {
            _editable = value;
            OnPropertyChanged(nameof(Editable));
        }
    }
    #endregion Properties

    #region Constructor
    public ProfileViewModel(bool editable)
    {
        Editable = editable;
        EditCommand = new Command(() =>
        {
            Editable = true;
        });
    }
    #endregion Constructor
}
