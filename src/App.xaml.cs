/*
 * Application type that loads its XAML resources and gives each new window an AppShell as root.
 */
namespace RENNEREL
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();
        }

        protected override Window CreateWindow(IActivationState? activationState)
        {
            return new Window(new AppShell());
        }

    }
}
