/*
 * Shell page that only loads its XAML-declared layout when constructed.
 */
namespace NotVPR_Remote;

public partial class AppShell : Shell
{
    public AppShell()
    {
        InitializeComponent();
    }
}
