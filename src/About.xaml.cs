/*
 * Displays the About page, whose content comes entirely from its XAML layout.
 */
using ZenroRix.Services;
using Microsoft.Maui.Controls;

namespace ZenroRix
{
    public partial class About : ContentPage
    {
        public About()
        {
            InitializeComponent();
        }
    }
}
