/*
 * Shell container whose layout comes entirely from its XAML.
 */
namespace ZenroRix
{
    public partial class AppShell : Shell
    {
        public AppShell()
        {
            InitializeComponent();
        }
    }
}
