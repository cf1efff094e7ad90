/*
 * Runs the app the way Program does (MainApplication.OnCreate, then MainActivity.PerformCreate)
 * and uses a loopback TcpListener as the paired player, which BLUETOOTH_PAIRED points at. Each
 * test launches the app, taps buttons by their text and reads the newline-ended lines the app
 * writes to the accepted TcpClient. The tests share static state: the environment variable,
 * ContextCompat.Granted, Build.VERSION.SdkInt, Shell.Current and Console.Out. Dispose destroys the
 * last activity, closes the player's end and stops the listener.
 */
using System.Net;
using System.Net.Sockets;
using Android.OS;
using Android.Runtime;
using AndroidX.Core.Content;
using Xunit;

namespace NotVPR_Remote.Tests;

/// <summary>
/// Each test starts the app as Android would; the player's end is the test's own listener. The
/// tests share the setting, the grants and Shell.Current, so they stay in one class and run in turn.
/// </summary>
public sealed class JobTests : IDisposable
{
    /// <summary>
    /// Every wait uses this limit, so a step that never happens fails after five seconds instead of
    /// hanging the run.
    /// </summary>
    private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(5);
    /// <summary>
    /// Port 0 lets the OS pick a free port, and the constructor writes the real port from
    /// LocalEndpoint into the setting.
    /// </summary>
    private readonly TcpListener _listener = new(IPAddress.Loopback, 0);
    private MainActivity _activity;
    private TcpClient _player;

    public JobTests()
    {
        _listener.Start();
        // xUnit builds a new instance for each test, so this resets the setting that the picker
        // test changes. Desk comes second to check ordering, and its endpoint is never connected
        // to here.
        Environment.SetEnvironmentVariable("BLUETOOTH_PAIRED", $"Player={_listener.LocalEndpoint};Desk=127.0.0.1:1");
    }

    public void Dispose()
    {
        // This can be null because the destroy test already destroys the activity and clears the
        // field.
        _activity?.PerformDestroy();
        _player?.Dispose();
        _listener.Stop();
    }

    [Fact]
    public void Launch_AsksForThePermissionsOnlyWhenOneIsMissingOnApi31AndUp()
    {
        var original = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        // Clearing the grants means the first launch has to ask for them.
        ContextCompat.Granted.Clear();

        Assert.IsType<MainPage>(Launch());
        // The stub grants everything it is asked for, so a count of three shows that three
        // permissions were requested.
        Assert.Equal(3, ContextCompat.Granted.Count);
        // With every grant held, this launch must not ask again.
        Launch();
        // On API 30 with no grants, no request is expected, so Granted stays empty. Both shared
        // settings are restored before the asserts so that a failure cannot leak them into other
        // tests.
        Build.VERSION.SdkInt = 30;
        ContextCompat.Granted.Clear();
        Launch();
        Build.VERSION.SdkInt = 34;
        Console.SetOut(original);

        Assert.Empty(ContextCompat.Granted);
        // Exactly one request line across all three launches.
        Assert.Single(output.ToString().Split('\n'), line => line.StartsWith("Permission request"));
    }

    [Fact]
    public void PairedDevices_AreListedInOrderOrTheRadioIsReportedMissing()
    {
        var picker = Launch().FindByName<Picker>("DevicePicker");
        // The items follow the order of the entries in BLUETOOTH_PAIRED.
        Assert.Equal(new[] { "Player", "Desk" }, picker.Items);
        Assert.Equal(0, picker.SelectedIndex);

        // With ";" there are no entries once empty ones are removed, so the adapter exists but has
        // no bonded devices. The null at 455 makes DefaultAdapter itself null, and the title stays
        // "Select a device".
        Environment.SetEnvironmentVariable("BLUETOOTH_PAIRED", ";");
        picker = Launch().FindByName<Picker>("DevicePicker");
        Assert.Empty(picker.Items);
        Assert.Equal("No paired devices found", picker.Title);

        Environment.SetEnvironmentVariable("BLUETOOTH_PAIRED", null);
        picker = Launch().FindByName<Picker>("DevicePicker");
        Assert.Empty(picker.Items);
        Assert.Equal("Select a device", picker.Title);
    }

    [Fact]
    public async Task Connect_SendsHelloToThePickedDeviceAndNothingWithoutAPick()
    {
        var page = Launch();
        // After 200 ms with no pending connection, the test concludes that Connect did nothing
        // with no pick.
        page.FindByName<Picker>("DevicePicker").SelectedIndex = -1;
        Tap(page, "Connect");
        await Task.Delay(200);
        Assert.False(_listener.Pending());

        page.FindByName<Picker>("DevicePicker").SelectedIndex = 0;
        await Connect(page);
    }

    [Fact]
    public async Task PlayAndPause_SendTheirTextOnlyOverALink()
    {
        var page = Launch();
        Tap(page, "Play");
        await Task.Delay(200);
        Assert.False(_listener.Pending());

        var player = await Connect(page);
        Tap(page, "Play");
        Tap(page, "Pause");
        // Lines arrive in tap order, one per button.
        Assert.Equal("Play", await player.ReadLineAsync().WaitAsync(Timeout));
        Assert.Equal("Pause", await player.ReadLineAsync().WaitAsync(Timeout));
    }

    [Fact]
    public async Task Slider_MovesTheProgressAndSendsOnlyMovesOfMoreThanTwo()
    {
        var page = Launch();
        var slider = page.FindByName<Slider>("PlaybackSlider");
        // This value is set before the link exists. The assertions below require that the move to
        // 0.5 arrives as "Time:0.5" and that the move to 0.9 sends no line before Play's.
        slider.Value = 0.3;
        var player = await Connect(page);

        slider.Value = 0.5;
        Assert.Equal(0.5, page.FindByName<ProgressBar>("PlaybackProgress").Progress);
        slider.Value = 0.9;
        Tap(page, "Play");
        Assert.Equal("Time:0.5", await player.ReadLineAsync().WaitAsync(Timeout));
        Assert.Equal("Play", await player.ReadLineAsync().WaitAsync(Timeout));
    }

    [Fact]
    public async Task Receive_ShowsWhatThePlayerSends()
    {
        var page = Launch();
        await Connect(page);
        await _player.GetStream().WriteAsync("next track\n"u8.ToArray());
        // Reading happens off the test thread, so the test polls. The expected status keeps the
        // newline the player sent.
        WaitFor(() => Status(page) == "Received: next track\n");
    }

    [Fact]
    public async Task Disconnect_AndDestroyingTheActivity_CloseTheLink()
    {
        var page = Launch();
        var player = await Connect(page);
        Tap(page, "Disconnect");
        Assert.Equal("Disconnected", Status(page));
        // ReadLineAsync gives null at the end of the stream, which shows that the app closed its
        // socket.
        Assert.Null(await player.ReadLineAsync().WaitAsync(Timeout));

        page = Launch();
        player = await Connect(page);
        _activity.PerformDestroy();
        // Clearing the field stops Dispose from destroying this activity a second time.
        _activity = null;
        Assert.Null(await player.ReadLineAsync().WaitAsync(Timeout));
    }

    private ContentPage Launch()
    {
        // Each launch builds a new app and activity, which replaces Shell.Current and the
        // dispatcher.
        new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer).OnCreate();
        _activity = new MainActivity();
        _activity.PerformCreate(null);
        return (ContentPage)Shell.Current.CurrentPage;
    }

    /// <summary>
    /// Taps Connect and returns the player's end of the link once "Hello" has arrived and the status
    /// shows the link.
    /// </summary>
    private async Task<StreamReader> Connect(ContentPage page)
    {
        Tap(page, "Connect");
        _player = await _listener.AcceptTcpClientAsync().WaitAsync(Timeout);
        var player = new StreamReader(_player.GetStream());
        Assert.Equal("Hello", await player.ReadLineAsync().WaitAsync(Timeout));
        // The status is polled because it may change after Hello has been read.
        WaitFor(() => Status(page) == "Connected to Player");
        return player;
    }

    /// <summary>
    /// Single throws if no button, or more than one, has this text.
    /// </summary>
    private static void Tap(ContentPage page, string text) =>
        ((Layout)page.Content).OfType<Button>().Single(button => button.Text == text).SendClicked();

    private static string Status(ContentPage page) => page.FindByName<Label>("StatusLabel").Text;

    /// <summary>
    /// SpinUntil returns false once the time runs out, which makes the assert fail.
    /// </summary>
    private static void WaitFor(Func<bool> condition) => Assert.True(SpinWait.SpinUntil(condition, Timeout));
}
