/*
 * Shell subclass whose constructor only loads its XAML-declared content.
 */
namespace MauiApp1
{
    public partial class AppShell : Shell
    {
        public AppShell()
        {
            InitializeComponent();
        }
    }
}
