/*
 * Shows a loading screen with a spinner and a "Loading..." label, then closes itself five seconds
 * after it appears. OnAppearing waits and calls Dismiss, OnDisappearing stops the spinner and
 * hides the layout, and the back button is blocked meanwhile.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace ZenroRix
{
    public class LoadingPage : ContentPage
    {
        private ActivityIndicator _indicator;
        private VerticalStackLayout _stackLayout;

        public LoadingPage()
        {
            BackgroundColor = new Color(0, 0, 0, 1); // Установить цвет фона на черный
            _indicator = new ActivityIndicator
            {
                IsRunning = true,
                Color = Microsoft.Maui.Graphics.Colors.Black, // Цвет индикатора
                Scale = 1,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };

            var label = new Label
            {
                Text = "Loading...",
                TextColor = Microsoft.Maui.Graphics.Colors.Black, // Цвет текста
                HorizontalOptions = LayoutOptions.Center
            };

            _stackLayout = new VerticalStackLayout
            {
                WidthRequest = 200,
                HeightRequest = 300,
                BackgroundColor = new Color(0, 0, 0, 1), // Цвет фона StackLayout
                Children =
                {
                    _indicator,
                    label
                }
            };

            Content = _stackLayout;
        }

        /// <summary>
        /// The override must return void, so the caller does not wait for the delay and dismissal.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Имитация долгой загрузки
            await Task.Delay(5000); // Задержка на 5 секунд для имитации загрузки

            // Закрыть страницу загрузки
            await Dismiss();
        }

        /// <summary>
        /// PopModalAsync removes the topmost modal page, so this page must be pushed modally and
        /// still be on top when called.
        /// </summary>
        public async Task Dismiss()
        {
            await Navigation.PopModalAsync();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            _indicator.IsRunning = false;
            _stackLayout.IsVisible = false;
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so it cannot close the page early.
            return true;
        }
    }
}
