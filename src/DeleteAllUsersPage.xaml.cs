/*
 * Page that, after a yes/no confirmation, has the database service delete every user, reports
 * success, and then returns to the menu page.
 */
using System;
using ZenroRix.Services;
using Microsoft.Maui.Controls;

namespace ZenroRix
{
    public partial class DeleteAllUsersPage : ContentPage
    {
        private readonly DatabaseService _databaseService;

        public DeleteAllUsersPage()
        {
            InitializeComponent();
            // The service is fetched once here and reused by the click handler.
            _databaseService = DatabaseService.GetInstance();
        }

        private async void OnDeleteAllUsersClicked(object sender, EventArgs e)
        {
            bool confirm = await DisplayAlert("Confirmar", "Tem certeza que deseja apagar todos os usuários do Firestore?", "Sim", "Não");
            // Choosing "Não" returns false, so nothing is deleted and the page stays open.
            if (confirm)
            {
                await _databaseService.DeleteAllUsersAsync();
                await DisplayAlert("Sucesso", "Todos os usuários foram apagados.", "OK");
                // The "///" prefix is an absolute Shell route, so it replaces the navigation stack
                // rather than pushing onto it.
                await Shell.Current.GoToAsync("///MenuPage");
            }
        }
    }
}
