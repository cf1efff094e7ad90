/*
 * Creates the application and makes a new AppShell its main page.
 */
namespace NotVPR_Remote;

public partial class App : Application
{
    public App()
    {
        InitializeComponent();
        MainPage = new AppShell();
    }
}
