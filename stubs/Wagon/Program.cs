// Stand-in for the measuring wagon, a device that cannot be had here: it plays the wagon's side of
// the UDP protocol as the app's UDP_Transfer reads it, and prints each command it receives in words.
// Settings: --address (127.0.0.2), --socket (1), --firmware U.P.K (1.0.0) and the starting readings
// --speed (tenths of cm/s), --distance (cm), --grade and --slope (tenths of percent), --loco and
// --voltage (tenths of volt). A typed line "NAME VALUE", such as "speed 500", changes a reading.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Wagon
{
    static class Program
    {
        const int Port = 55555;
        const int Interval = 100;

        static readonly Dictionary<string, double> Readings = new Dictionary<string, double>
        {
            ["speed"] = 0, ["distance"] = 0, ["grade"] = 0, ["slope"] = 0, ["loco"] = 0, ["voltage"] = 0
        };
        static byte SocketID = 1;
        static byte[] Firmware = { 1, 0, 0 };
        static int GradeZero, SlopeZero;
        static ushort DCC_Address = 3, Loco_Address = 3;
        static byte Loco_Address_Auto;
        static ushort Sequence;
        static IPEndPoint App;
        static UdpClient Socket;

        static void Main(string[] args)
        {
            IPAddress address = IPAddress.Parse("127.0.0.2");
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                string name = args[i].TrimStart('-'), value = args[i + 1];
                if (name == "address") address = IPAddress.Parse(value);
                else if (name == "socket") SocketID = byte.Parse(value);
                else if (name == "firmware") Firmware = Array.ConvertAll(value.Split('.'), byte.Parse);
                else Readings[name] = double.Parse(value, CultureInfo.InvariantCulture);
            }
            var discovery = new UdpClient(new IPEndPoint(IPAddress.Broadcast, Port));
            Socket = new UdpClient(new IPEndPoint(address, Port));
            new Thread(() => Receive(discovery)) { IsBackground = true }.Start();
            new Thread(() => Receive(Socket)) { IsBackground = true }.Start();
            new Thread(ReadLines) { IsBackground = true }.Start();
            Console.WriteLine("wagon at " + address + ", port " + Port);
            Stream();
        }

        /// <summary>
        /// Sends a data packet every interval once the app is known: one record, and chunks is the
        /// packet's length. Distance grows with speed after each packet, so a reset shows as 0 once.
        /// </summary>
        static void Stream()
        {
            while (true)
            {
                Thread.Sleep(Interval);
                lock (Readings)
                {
                    if (App == null) continue;
                    byte[] data = new byte[5 + 22];
                    data[0] = (byte)((SocketID << 4) | 0x01);
                    Put(data, 1, Sequence, 2);
                    Put(data, 3, data.Length, 2);
                    Put(data, 5, (int)Readings["speed"], 2);
                    Put(data, 7, (long)Readings["distance"], 4);
                    Put(data, 11, (int)Readings["grade"] - GradeZero, 2);
                    Put(data, 13, (int)Readings["slope"] - SlopeZero, 2);
                    data[17] = (byte)(sbyte)Readings["loco"];
                    Put(data, 20, (int)Readings["voltage"], 2);
                    Socket.Send(data, data.Length, App);
                    Sequence += (ushort)data.Length;
                    Readings["distance"] += Readings["speed"] / 10.0 * Interval / 1000.0;
                }
            }
        }

        /// <summary>
        /// Writes a value little-endian.
        /// </summary>
        static void Put(byte[] data, int offset, long value, int length)
        {
            for (int i = 0; i < length; i++)
            {
                data[offset + i] = (byte)(value >> (8 * i));
            }
        }

        static void ReadLines()
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                lock (Readings)
                {
                    if (words.Length == 2 && Readings.ContainsKey(words[0]) && double.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double value)) Readings[words[0]] = value;
                    else Console.WriteLine("readings: " + string.Join(", ", Readings.Keys) + ", each typed as NAME VALUE");
                }
            }
        }

        static void Receive(UdpClient client)
        {
            while (true)
            {
                IPEndPoint from = null;
                byte[] data = client.Receive(ref from);
                lock (Readings)
                {
                    if (data.Length == 17 && data[0] == 3)
                    {
                        App = new IPEndPoint(IPAddress.Parse(Encoding.ASCII.GetString(data, 1, 16).TrimEnd('\0')), Port);
                        Console.WriteLine("discovery from " + App.Address);
                    }
                    else if (data.Length >= 3 && (data[0] & 0x0F) == 0x08)
                    {
                        Sequence = (ushort)(data[1] | (data[2] << 8));
                    }
                    else if (data.Length >= 3 && (data[0] & 0x0F) == 0x02 && data.Length >= 3 + data[2])
                    {
                        Console.WriteLine(Command(data));
                    }
                }
            }
        }

        /// <summary>
        /// Carries out a command and tells it in words.
        /// </summary>
        static string Command(byte[] data)
        {
            switch ((char)data[1])
            {
                case '`':
                    byte[] reply = new byte[77];
                    reply[0] = (byte)((SocketID << 4) | 0x02);
                    reply[1] = data[1];
                    reply[2] = (byte)(reply.Length - 3);
                    Firmware.CopyTo(reply, 3);
                    Put(reply, 72, DCC_Address, 2);
                    Put(reply, 74, Loco_Address, 2);
                    reply[76] = Loco_Address_Auto;
                    if (App != null) Socket.Send(reply, reply.Length, App);
                    return "read config";
                case ' ':
                    Readings["distance"] = 0;
                    return "reset distance";
                case '0':
                    GradeZero = (int)Readings["grade"];
                    SlopeZero = (int)Readings["slope"];
                    return "calibrate";
                case 'a' when data[2] >= 2:
                    DCC_Address = (ushort)((data[3] << 8) | data[4]);
                    return "DCC address " + DCC_Address;
                case 'b' when data[2] >= 3:
                    Loco_Address = (ushort)((data[3] << 8) | data[4]);
                    Loco_Address_Auto = data[5];
                    return "loco address " + Loco_Address + ", auto " + (Loco_Address_Auto == 1 ? "on" : "off");
                case '@' when data[2] >= 1 && (data[3] == 0x80 || data[3] == 0x81):
                    return data[3] == 0x80 ? "screen previous" : "screen next";
                default:
                    return "unknown command " + BitConverter.ToString(data);
            }
        }
    }
}
