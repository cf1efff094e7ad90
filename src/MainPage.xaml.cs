/*
 * Bluetooth remote-control page that lists bonded devices and connects to the chosen one over an
 * RFCOMM socket. It sends newline-terminated UTF-8 text: a greeting, button labels and slider
 * positions. A background loop shows each received chunk on the status label. OnConnectClicked
 * sets the shared socket, streams and cancellation source. The send handlers use them, and
 * disconnecting or leaving the page cancels the loop and closes them.
 */
using Android.Bluetooth;
using Microsoft.Maui.Controls;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;

namespace NotVPR_Remote;

public partial class MainPage : ContentPage
{
    private BluetoothAdapter _adapter;
    private IList<BluetoothDevice> _pairedDevices;
    private BluetoothSocket _socket;
    private Stream _outputStream;
    private Stream _inputStream;
    private CancellationTokenSource _receiveCts;
    /// <summary>
    /// Slider value last sent, truncated to whole units. Starting at 300 means slider values from
    /// 298 to 302 send nothing until the slider moves further away.
    /// </summary>
    long lastTimeSent = 300;
    public MainPage()
    {
        InitializeComponent();
        _adapter = BluetoothAdapter.DefaultAdapter;

        // When Bluetooth is absent or off, the picker stays empty and _pairedDevices stays null.
        // Connecting then stops at the no-selection check.
        if (_adapter == null || !_adapter.IsEnabled)
        {
            DisplayAlert("Bluetooth Error", "Bluetooth is disabled or not available on this device.", "OK");
        }
        else
        {
            LoadPairedDevices();
        }
    }

    private void LoadPairedDevices()
    {
        DevicePicker.Items.Clear();
        // The list and the picker items are filled in the same order, so a picker index maps
        // directly to a device.
        _pairedDevices = new List<BluetoothDevice>();

        foreach (var device in _adapter.BondedDevices)
        {
            _pairedDevices.Add(device);
            DevicePicker.Items.Add(device.Name);
        }

        if (_pairedDevices.Count > 0)
            DevicePicker.SelectedIndex = 0;
        else
            DevicePicker.Title = "No paired devices found";
    }

    private async void OnConnectClicked(object sender, EventArgs e)
    {
        if (DevicePicker.SelectedIndex == -1)
        {
            await DisplayAlert("Error", "Select a device first", "OK");
            return;
        }

        var device = _pairedDevices[DevicePicker.SelectedIndex];
        // The standard Serial Port Profile UUID for RFCOMM serial links.
        Java.Util.UUID sppUuid = Java.Util.UUID.FromString("00001101-0000-1000-8000-00805F9B34FB");

        try
        {
            // Closes any earlier socket before replacing it with a new one.
            _socket?.Close();
            _socket = device.CreateRfcommSocketToServiceRecord(sppUuid);
            // Connect blocks, so it runs on a thread-pool thread to keep the UI responsive.
            await Task.Run(() => _socket.Connect());

            _outputStream = _socket.OutputStream;
            _inputStream = _socket.InputStream;

            // A new token is created for each connection. Disconnecting or leaving the page
            // cancels it to stop the read loop.
            _receiveCts = new CancellationTokenSource();
            StartListeningForMessages(_receiveCts.Token);

            if (_socket.IsConnected)
            {
                byte[] buffer = Encoding.UTF8.GetBytes("Hello\n");

                await _outputStream.WriteAsync(buffer, 0, buffer.Length);
                await _outputStream.FlushAsync();
            }

            StatusLabel.Text = "Connected to " + device.Name;
        }
        catch (Exception ex)
        {
            // Any failure, whether while connecting or while writing the greeting, closes the
            // socket and reports the error.
            _socket?.Close();
            await DisplayAlert("Connection Error", ex.Message, "OK");
            StatusLabel.Text = "Connection failed";
        }
    }

    private async void OnButtonClicked(object sender, EventArgs e)
    {
        // Sending requires a completed connection. The button's own text is the message.
        if (_socket == null || !_socket.IsConnected || _outputStream == null)
        {
            await DisplayAlert("Error", "Not connected to any device.", "OK");
            return;
        }

        var button = (Button)sender;
        var message = button.Text;

        try
        {
            // Each message ends with a newline, like the greeting and the slider messages.
            byte[] data = Encoding.UTF8.GetBytes(message + "\n");
            await _outputStream.WriteAsync(data, 0, data.Length);
        }
        catch (Exception ex)
        {
            await DisplayAlert("Send Error", ex.Message, "OK");
        }
    }

    private void PlaybackSlider_ValueChanged(object sender, ValueChangedEventArgs e)
    {
        PlaybackProgress.Progress = PlaybackSlider.Value;

        // The message carries the full double value, not the truncated one stored in lastTimeSent.
        var msg = "Time:" + PlaybackSlider.Value.ToString();

        try
        {
            // Sends only when the slider is more than 2 away from the last sent value. With 100
            // last sent, 102.5 sends and records 102, but 101 sends nothing.
            if (lastTimeSent < PlaybackSlider.Value - 2 || lastTimeSent > PlaybackSlider.Value + 2)
            {
                byte[] data = Encoding.UTF8.GetBytes(msg + "\n");
                // Before any connection _outputStream is null. The resulting exception is caught
                // below and only logged.
                _outputStream.WriteAsync(data, 0, data.Length);
                lastTimeSent = (long)PlaybackSlider.Value;
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine("Slider Send Error: " + ex.Message);
        }
    }

    private void StartListeningForMessages(CancellationToken token)
    {
        Task.Run(async () =>
        {
            // Reads up to 1024 bytes at a time. Each chunk is decoded and shown on its own,
            // without splitting it into lines.
            byte[] buffer = new byte[1024];
            try
            {
                // The loop ends when the token is cancelled before the next read, or when any
                // exception escapes and is logged below.
                while (!token.IsCancellationRequested)
                {
                    int bytesRead = await _inputStream.ReadAsync(buffer, 0, buffer.Length, token);
                    if (bytesRead > 0)
                    {
                        var receivedMessage = Encoding.UTF8.GetString(buffer, 0, bytesRead);
                        Console.WriteLine("Received: " + receivedMessage);

                        // The label is updated on the UI thread because this loop runs on a pool
                        // thread.
                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            StatusLabel.Text = "Received: " + receivedMessage;
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Receive error: " + ex.Message);
            }
        }, token);
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        // Cancels the read loop before closing the streams and socket it reads from.
        _receiveCts?.Cancel();
        _inputStream?.Close();
        _outputStream?.Close();
        _socket?.Close();
    }

    private void OnDisconnectClicked(object sender, EventArgs e)
    {
        // Same teardown as OnDisappearing, plus a status update. The fields keep their closed
        // objects, so later button sends are refused only by the IsConnected check.
        _receiveCts?.Cancel();
        _inputStream?.Close();
        _outputStream?.Close();
        _socket?.Close();
        StatusLabel.Text = "Disconnected";
    }
}
