// Stand-in for CommunityToolkit.Maui (no registry here serves it), written from the app's callers:
// Popup, ShowPopup, DisplaySnackbar, AvatarView, UseMauiCommunityToolkit and the toolkit's XAML namespace.
// A shown popup becomes a logical child of its page, so Funcoes.HidePopup finds it in the page's visual tree
// and the host stand-in can print it; Close() takes it away again.
using System.Collections.ObjectModel;

[assembly: Microsoft.Maui.Controls.XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Views")]

namespace CommunityToolkit.Maui
{
    public static class AppBuilderExtensions
    {
        public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder) => builder;
    }
}


namespace CommunityToolkit.Maui.Views
{
    public class Popup : ContentView
    {
        public static readonly BindableProperty CanBeDismissedByTappingOutsideOfPopupProperty =
            BindableProperty.Create(nameof(CanBeDismissedByTappingOutsideOfPopup), typeof(bool), typeof(Popup), true);

        public bool CanBeDismissedByTappingOutsideOfPopup
        {
            get => (bool)GetValue(CanBeDismissedByTappingOutsideOfPopupProperty);
            set => SetValue(CanBeDismissedByTappingOutsideOfPopupProperty, value);
        }

        /// <summary>The page the popup is shown on, or null once it is closed.</summary>
        public Page Owner { get; internal set; }

        /// <summary>Popups shown and not yet closed, oldest first.</summary>
        public static ObservableCollection<Popup> Open { get; } = new();

        public void Close()
        {
            Owner?.RemoveLogicalChild(this);
            Owner = null;
            Open.Remove(this);
        }
    }

    public static class PopupExtensions
    {
        public static void ShowPopup(this Page page, Popup popup)
        {
            popup.Close();
            popup.Owner = page;
            page.AddLogicalChild(popup);
            Popup.Open.Add(popup);
        }
    }

    public class AvatarView : ContentView
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(AvatarView), "?");
        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(AvatarView), null);

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
    }
}

namespace CommunityToolkit.Maui.Alerts
{
    public static class SnackbarExtensions
    {
        /// <summary>Messages shown, newest last; the host stand-in prints them.</summary>
        public static ObservableCollection<string> Shown { get; } = new();

        public static Task DisplaySnackbar(this VisualElement element, string message)
        {
            Shown.Add(message);
            return Task.CompletedTask;
        }
    }
}
