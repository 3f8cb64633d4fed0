/*
 * Part of the login page that builds a template showing the quickpay image inside nested grids,
 * and tracks a loading state through two handlers. A tap sets the loading flag and sends "loding"
 * on the default weak-reference messenger. A change handler clears the flag and sends
 * "loding_close". Repeated taps send nothing more until that change handler runs.
 */
using AlleRix.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using Syncfusion.Maui.Popup;
using System.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;

namespace AlleRix.Views.Account;

public partial class LoginPage : ContentPage
{
    /// <summary>
    /// Shared by both handlers: set on tap, cleared on change.
    /// </summary>
    private bool _isLoading;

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
    /// معالجة باقي الحقول المشتركة للغات
    /// </summary>
    private void UpdateCommonFieldPlaceholders()
    {
    }

    private static DataTemplate CreateQuickPayTemplate()
    {
        // The factory runs for every view created from the template, so each one gets its own
        // image and grids.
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
        if (!_isLoading)
        {
            _isLoading = true;
            WeakReferenceMessenger.Default.Send("loding");
        }
    }

    protected void Pk_CommandChanged(object? sender, EventArgs e)
    {
        // Resets unconditionally, so "loding_close" is sent even when no tap set the flag.
        _isLoading = false;
        WeakReferenceMessenger.Default.Send("loding_close");
    }
}
