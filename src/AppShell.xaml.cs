/*
 * Shell that only loads its XAML-defined layout; App makes it each window's root.
 */
namespace RENNEREL
{
    public partial class AppShell : Shell
    {
        public AppShell()
        {
            InitializeComponent();
        }
    }
}
