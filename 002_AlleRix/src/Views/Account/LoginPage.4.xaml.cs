using AlleRix.ViewModels.Account;
using AlleRix.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using Syncfusion.Maui.Popup;
using System.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;

namespace AlleRix.Views.Account;

public partial class LoginPage : ContentPage
{
    private bool _isLoading;

    public LoginPage()
    {
        InitializeComponent();

        // ربط أحداث تغيير اللغة لتحديث الـ Placeholder الخاص بـ Entry
        SubscribeToLanguageChanges();

        // إضافة هذا السطر لتحديث الـ Placeholder عند تحميل الصفحة
        UpdatePlaceholders();
    }

    protected override void OnAppearing()
    {
    }

    /// <summary>
    /// الاشتراك في أحداث تغيير اللغة
    /// </summary>
    private void SubscribeToLanguageChanges()
    {
    }

    /// <summary>
    /// تحديث جميع الـ Placeholders حسب اللغة الحالية
    /// </summary>
    private void UpdatePlaceholders()
    {
        // In the constructor no LoginViewModel may be bound yet. In that case the quick-pay
        // placeholder keeps its markup value.
        var loginViewModel = this.BindingContext as LoginViewModel;

        // --- معالجة Entry الخاص بـ QuickPayCode ---
        if (QuickPayEntry != null && loginViewModel?.IsQuickPayAllowed == true)
        {
            // إذا كان الـ ViewModel يستخدم كود، نضع الـ Placeholder العادي
            QuickPayEntry.Placeholder = Constants.Language.CurrentLanguage?.QuickPayCode ?? "Quick Pay Code";
        }

        // --- معالجة باقي الحقول المشتركة ---
        UpdateCommonFieldPlaceholders();
    }

    /// <summary>
    /// معالجة باقي الحقول المشتركة للغات
    /// </summary>
    private void UpdateCommonFieldPlaceholders()
    {
    }

    public void LoadQuickPayDisplayImage()
    {
        if (QuickPayDisplayImage != null)
        {
            QuickPayDisplayImage.Source = QuickPayDisplayImage.Source;
        }
    }

    private static DataTemplate CreateQuickPayTemplate()
    {
        // Each use of the template builds a new image and grid pair.
        return new DataTemplate(() =>
        {
            var image = new Image
            {
                Source = ImageSource.FromFile("quickpay.png"),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };

            var innerGrid = new Grid { Padding = new Thickness(0, 0, 0, 0) };
            Grid.SetColumn(innerGrid, 1);
            innerGrid.Children.Add(image);

            var outerGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            outerGrid.Children.Add(innerGrid);
            return outerGrid;
        });
    }

    protected virtual void Pk_CommandTapped(object? sender, EventArgs e)
    {
        // Only the first tap sends the loading message. Later taps are ignored until
        // Pk_CommandChanged clears the flag.
        if (!_isLoading)
        {
            _isLoading = true;
            WeakReferenceMessenger.Default.Send("loding");
        }
    }

    protected void Pk_CommandChanged(object? sender, EventArgs e)
    {
        // This clears the flag and sends the close message even if no loading message was sent.
        _isLoading = false;
        WeakReferenceMessenger.Default.Send("loding_close");
    }

    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();
        if (BindingContext is LoginViewModel vm)
        {
            // Each new LoginViewModel context gets this handler. OnDisappearing detaches it only
            // from whichever context is bound at that moment.
            vm.PropertyChanged += OnViewModelPropertyChanged;
        }
    }

    private void OnViewModelPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {

        if (e.PropertyName == nameof(LoginViewModel.IsQuickPayAllowed))
        {
            if (sender is LoginViewModel vm)
            {
                // The view model may raise this change off the UI thread, so the entry updates are
                // queued on the main thread.
                MainThread.BeginInvokeOnMainThread(() =>
                    {
                    if (vm.IsQuickPayAllowed)
                    {
                        PasswordEntry.IsVisible = false;
                        // عند تفعيل الدفع السريع (نستخدم كود من 6 حروف)
                        QuickPayEntry.Placeholder = Constants.Language.CurrentLanguage?.QuickPayCode ?? "Quick Pay Code";
                        // السماح بقيمة أكبر من 6 ثم ستقوم السلوك بالتقطيع
                        QuickPayEntry.MaxLength = 10;
                    }
                    else
                    {
                        // When quick pay is turned off, the code is cut to the password field's
                        // limit before that field is shown. Null text compares as false, so it is
                        // left untouched.
                        if (QuickPayEntry.Text?.Length > PasswordEntry.MaxLength)
                        {
                            QuickPayEntry.Text= QuickPayEntry.Text?.Substring(0, PasswordEntry.MaxLength);
                        }
                        PasswordEntry.IsVisible = true;
                        PasswordEntry.Focus();
                        PasswordEntry.Placeholder = Constants.Language.CurrentLanguage?.Password;
                    }
                });
                return;
            }
        }
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
            if (BindingContext is LoginViewModel vm)
        {
            vm.PropertyChanged -= OnViewModelPropertyChanged;
        }
    }
}
