// Stands in for MAUI's Android layer (MauiApplication, MauiAppCompatActivity), which the package ships only for net10.0-android.
using Android.App;
using Android.OS;
using Android.Runtime;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Handlers;

namespace Microsoft.Maui;

public abstract class MauiApplication : IPlatformApplication
{
    protected MauiApplication(IntPtr handle, JniHandleOwnership ownership)
    {
    }

    public IServiceProvider Services { get; private set; }

    public IApplication Application { get; private set; }

    protected abstract MauiApp CreateMauiApp();

    public virtual void OnCreate()
    {
        // MAUI's non-platform MainThread runs through the dispatcher that the app finds while it is built.
        DispatcherProvider.SetCurrent(new PlainDispatcher());
        var mauiApp = CreateMauiApp();
        Services = mauiApp.Services;
        Application = Services.GetRequiredService<IApplication>();
        IPlatformApplication.Current = this;
    }

    /// <summary>
    /// Runs each action at once on the thread that hands it on.
    /// </summary>
    private sealed class PlainDispatcher : IDispatcherProvider, IDispatcher
    {
        public bool IsDispatchRequired => false;

        public IDispatcher GetForCurrentThread() => this;

        public bool Dispatch(Action action)
        {
            action();
            return true;
        }

        public bool DispatchDelayed(TimeSpan delay, Action action)
        {
            Task.Delay(delay).ContinueWith(_ => action());
            return true;
        }

        public IDispatcherTimer CreateTimer() => throw new NotSupportedException();
    }
}

public class MauiAppCompatActivity : Activity
{
    private IWindow _window;

    protected override void OnCreate(Bundle savedInstanceState)
    {
        var platformApplication = IPlatformApplication.Current;
        _window = platformApplication.Application.CreateWindow(null);
        var handler = new PlainWindowHandler();
        handler.SetMauiContext(new MauiContext(platformApplication.Services));
        _window.Handler = handler;
        _window.Created();
        var shell = (Shell)((Controls.Window)_window).Page;
        ((IShellContentController)shell.CurrentItem.CurrentItem.CurrentItem).GetOrCreateContent();
    }

    protected override void OnDestroy()
    {
        _window.Destroying();
    }

    /// <summary>
    /// A window handler with no platform view: it only hands the MauiContext to the pages.
    /// </summary>
    private sealed class PlainWindowHandler : WindowHandler
    {
        protected override object CreatePlatformElement() => null;
    }
}
