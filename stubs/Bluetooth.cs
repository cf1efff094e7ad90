// Stands in for Android's Bluetooth radio: BLUETOOTH_PAIRED ("Name=host:port;...") is the bonded list, and RFCOMM runs over loopback TCP.
using System.Net;
using System.Net.Sockets;

namespace Android.Bluetooth
{
    public class BluetoothAdapter
    {
        private BluetoothAdapter(string paired)
        {
            foreach (var entry in paired.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                var parts = entry.Split('=', 2);
                BondedDevices.Add(new BluetoothDevice(parts[0], IPEndPoint.Parse(parts[1])));
            }
        }

        /// <summary>
        /// Read from the setting each time it is asked; null, as on a phone with no radio, when it is unset.
        /// </summary>
        public static BluetoothAdapter DefaultAdapter =>
            Environment.GetEnvironmentVariable("BLUETOOTH_PAIRED") is string paired ? new BluetoothAdapter(paired) : null;

        public bool IsEnabled => true;

        public ICollection<BluetoothDevice> BondedDevices { get; } = new List<BluetoothDevice>();
    }

    public class BluetoothDevice(string name, IPEndPoint endPoint)
    {
        public string Name => name;

        public BluetoothSocket CreateRfcommSocketToServiceRecord(Java.Util.UUID uuid) => new(endPoint);
    }

    public class BluetoothSocket(IPEndPoint endPoint)
    {
        private readonly Socket _socket = new(SocketType.Stream, ProtocolType.Tcp);

        public bool IsConnected { get; private set; }

        public Stream InputStream { get; private set; }

        public Stream OutputStream => InputStream;

        public void Connect()
        {
            _socket.Connect(endPoint);
            InputStream = new BluetoothStream(_socket);
            IsConnected = true;
        }

        public void Close()
        {
            IsConnected = false;
            _socket.Close();
        }
    }

    /// <summary>
    /// As on Android, a read after the far end closed throws instead of returning 0.
    /// </summary>
    internal class BluetoothStream(Socket socket) : NetworkStream(socket)
    {
        public override async Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
        {
            int read = await base.ReadAsync(buffer, offset, count, cancellationToken);
            return read > 0 ? read : throw new IOException("The far end closed the link.");
        }
    }
}

namespace Java.Util
{
    public sealed class UUID
    {
        private UUID()
        {
        }

        /// <summary>
        /// A malformed UUID throws, as in Java.
        /// </summary>
        public static UUID FromString(string name)
        {
            _ = Guid.Parse(name);
            return new UUID();
        }
    }
}
