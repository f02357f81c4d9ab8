using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace MW_App.Tests
{
    /// <summary>
    /// A wagon played by the test on raw sockets, so that it chooses what the app receives and
    /// sees all that the app sends.
    /// </summary>
    sealed class PlayedWagon : IDisposable
    {
        readonly UdpClient discovery = new UdpClient(new IPEndPoint(IPAddress.Broadcast, 55555));
        readonly UdpClient socket = new UdpClient(new IPEndPoint(IPAddress.Parse("127.0.0.2"), 55555));
        IPEndPoint app;

        public PlayedWagon()
        {
            discovery.Client.ReceiveTimeout = socket.Client.ReceiveTimeout = 10000;
        }

        /// <summary>
        /// Takes the app's address from its discovery broadcast and, once its screen shows, binds
        /// it to this wagon with a packet too short to be read.
        /// </summary>
        public void Bind(Started started)
        {
            IPEndPoint from = null;
            byte[] hello = discovery.Receive(ref from);
            app = new IPEndPoint(IPAddress.Parse(Encoding.ASCII.GetString(hello, 1, 16).TrimEnd('\0')), 55555);
            started.WaitFor("Speed");
            Send(new byte[] { 0x11, 0, 0, 27 });
        }

        public void Send(byte[] packet)
        {
            socket.Send(packet, packet.Length, app);
        }

        public byte[] Receive()
        {
            IPEndPoint from = null;
            return socket.Receive(ref from);
        }

        /// <summary>
        /// Sends a packet and returns what the app sends back, up to the next ack.
        /// </summary>
        public List<byte[]> Exchange(byte[] packet)
        {
            Send(packet);
            var replies = new List<byte[]> { Receive() };
            while ((replies[^1][0] & 0x0F) != 0x08) replies.Add(Receive());
            return replies;
        }

        /// <summary>
        /// The next command of that kind that the app sends.
        /// </summary>
        public byte[] Command(char command)
        {
            byte[] packet;
            do packet = Receive();
            while ((packet[0] & 0x0F) != 0x02 || packet[1] != command);
            return packet;
        }

        /// <summary>
        /// A data packet with one record, chunks being the whole record's length, cut to length.
        /// </summary>
        public static byte[] Data(int sequence, int speed, int distance, int grade, int slope, int length = 27)
        {
            var data = new byte[27];
            data[0] = 0x11;
            BitConverter.TryWriteBytes(data.AsSpan(1), (ushort)sequence);
            BitConverter.TryWriteBytes(data.AsSpan(3), (ushort)27);
            BitConverter.TryWriteBytes(data.AsSpan(5), (ushort)speed);
            BitConverter.TryWriteBytes(data.AsSpan(7), distance);
            BitConverter.TryWriteBytes(data.AsSpan(11), (short)grade);
            BitConverter.TryWriteBytes(data.AsSpan(13), (short)slope);
            return data.Take(length).ToArray();
        }

        /// <summary>
        /// A config reply: firmware 1.2.3 and the given addresses and auto flag.
        /// </summary>
        public static byte[] Config(int dccAddress, int locoAddress, bool auto)
        {
            var reply = new byte[77];
            reply[0] = 0x12;
            reply[1] = (byte)'`';
            reply[2] = 74;
            new byte[] { 1, 2, 3 }.CopyTo(reply, 3);
            BitConverter.TryWriteBytes(reply.AsSpan(72), (ushort)dccAddress);
            BitConverter.TryWriteBytes(reply.AsSpan(74), (ushort)locoAddress);
            reply[76] = (byte)(auto ? 1 : 0);
            return reply;
        }

        public void Dispose()
        {
            discovery.Dispose();
            socket.Dispose();
        }
    }
}
