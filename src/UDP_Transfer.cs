/*
 * Talks to a measuring device over UDP port 55555. Discover broadcasts this host's first IPv4
 * address and starts a receive thread, and the first sender heard becomes the device. Its sensor
 * records are acknowledged by sequence number and forwarded to SensorData, and its configuration
 * reply goes to MainActivity. Command methods tag packets with the device's socket id and set
 * flags that the receive loop checks after each data packet, resending a command until the device
 * confirms it.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace MW_App
{
    public class UDP_Transfer
    {
        const int UDP_TargetPort = 55555;
        Thread ThreadReceive;
        IPAddress IPAddress;
        SensorData SensorData;
        MainActivity MainActivity;
        /// <summary>
        /// Pending-command flags, where false means unconfirmed: isConfigRead starts false, so the
        /// first data packet triggers a config read; the config reply sets all three true, and a
        /// record with distance 0 sets isDistanceReset true.
        /// </summary>
        bool abort, isScan, isDistanceReset =true, isConfigRead, isCalibration = true;
        IPAddress MW_IPAddress;
        /// <summary>
        /// Taken from the high nibble of every packet received from the device and echoed in all
        /// outgoing commands and acks.
        /// </summary>
        byte MW_SocketID;


        public UDP_Transfer(ref SensorData SensorData, MainActivity Activity)
        {
            this.SensorData = SensorData;
            this.MainActivity = Activity;
        }

        public void Discover(Boolean isScan)
        {
            this.isScan = isScan;

            // Only the first IPv4 address of the host is used; with none, nothing is sent and no
            // receive thread starts.
            IPHostEntry IPHost = Dns.GetHostEntry(Dns.GetHostName());

            for (byte i = 0; i < IPHost.AddressList.Length; i++)
            {
                if (IPHost.AddressList[i].AddressFamily == AddressFamily.InterNetwork)
                {
                    IPAddress = IPHost.AddressList[i];
                    UdpClient UdpClient = new UdpClient(new IPEndPoint(IPAddress, 0));
                    // Discovery packet: type byte 3, then the address text one byte per character,
                    // zero-padded to 16; a dotted IPv4 address has at most 15 characters, so a
                    // zero always follows it.
                    byte[] data = new byte[17];
                    data[0] = 3;
                    for (byte j = 0; j < 16; j++)
                    {
                        if (j < IPAddress.ToString().Length) data[1 + j] = (byte)IPAddress.ToString()[j];
                        else data[1 + j] = 0;
                    }
                    UdpClient.Send(data, data.Length, new IPEndPoint(IPAddress.Broadcast, UDP_TargetPort));
                    UdpClient.Close();

                    ThreadReceive = new Thread(this.Receive);
                    ThreadReceive.Start();
                    return;
                }
            }
        }

        public void Send_Calibration()
        {
            byte[] data = new byte[3];
            // Command layout: socket id in the high nibble and type 2 in the low one, a command
            // character, a payload length, then the payload; calibration and distance reset carry
            // no payload.
            data[0] = (byte)((MW_SocketID << 4) | 0x02);
            data[1] = (byte)'0'; data[2] = 0;
            Send_Command(data);

            // Clearing isCalibration makes the receive loop resend this after each data packet
            // until a config reply arrives, and clearing isConfigRead requests that reply too.
            isConfigRead = false;
            isCalibration = false;
        }

        public void Send_ResetDistance()
        {
            byte[] data = new byte[3];
            data[0] = (byte)((MW_SocketID << 4) | 0x02);
            data[1] = (byte)' '; data[2] = 0;
            Send_Command(data);

            isDistanceReset = false;
        }

        public void Send_ScreenPrevious()
        {
            byte[] data = new byte[4];
            data[0] = (byte)((MW_SocketID << 4) | 0x02);
            data[1] = (byte)'@'; data[2] = 1; data[3] = 0x80;
            Send_Command(data);
        }

        public void Send_ScreenNext()
        {
            byte[] data = new byte[4];
            data[0] = (byte)((MW_SocketID << 4) | 0x02);
            data[1] = (byte)'@'; data[2] = 1; data[3] = 0x81;
            Send_Command(data);
        }

        public void Send_DCC_Address(uint Address)
        {
            byte[] data = new byte[5];
            data[0] = (byte)((MW_SocketID << 4) | 0x02);
            // The address is sent high byte first, e.g. 1234 (0x04D2) gives 0x04 then 0xD2, while
            // the config reply carries addresses low byte first.
            data[1] = (byte)'a'; data[2] = 2; data[3] = (byte)(Address >> 8); data[4] = (byte)(Address & 0xFF);
            Send_Command(data);

            isConfigRead = false;
        }

        public void Send_Lok_Address(uint Address, byte Auto)
        {
            byte[] data = new byte[6];
            data[0] = (byte)((MW_SocketID << 4) | 0x02);
            data[1] = (byte)'b'; data[2] = 3; data[3] = (byte)(Address >> 8); data[4] = (byte)(Address & 0xFF); data[5] = Auto;
            Send_Command(data);

            isConfigRead = false;
        }

        public void Send_Read_Config()
        {
            byte[] data = new byte[4];
            data[0] = (byte)((MW_SocketID << 4) | 0x02);
            data[1] = (byte)'`'; data[2] = 1; data[3] = 0;
            Send_Command(data);

            isConfigRead = false;
        }

        void Send_Command(byte[] sdata)
        {
            // Commands are dropped silently until a device address is known.
            if (MW_IPAddress != null)
            {
                UdpClient UdpClient = new UdpClient(new IPEndPoint(IPAddress, 0));
                UdpClient.Send(sdata, sdata.Length, new IPEndPoint(MW_IPAddress, UDP_TargetPort));
                UdpClient.Close();
            }
        }

        void Receive()
        {
            UdpClient UdpClient = new UdpClient(new IPEndPoint(IPAddress, UDP_TargetPort));
            // Counts idle polls of at least a millisecond each: 2000 before the first packet, then
            // 5000 after each one, and the loop exits when it runs out.
            Int32 Timeout = 2000;
            Int64 lastSequ = -1;

            while (!abort)
            {
                if (UdpClient.Available == 0)
                {
                    if (Timeout-- > 0)
                    {
                        Thread.Sleep(1);
                        continue;
                    }
                }
                if (Timeout <= 0) break;
                Timeout = 5000;

                IPEndPoint RemoteIpEndPoint = new IPEndPoint(IPAddress, UDP_TargetPort);
                byte[] data = UdpClient.Receive(ref RemoteIpEndPoint);
                if (data.Length == 0) continue;

                // The first packet from an unknown sender only records its address as the device
                // and is not decoded itself; after that, packets from other senders are ignored.
                if (MW_IPAddress != null && MW_IPAddress.Equals(RemoteIpEndPoint.Address))
                {
                    MW_SocketID = (byte)(data[0] >> 4);
                    switch (data[0] & 0x0F)
                    {
                        case 0x01: // RC-Daten
                            {
                                if (data.Length < 5) break;
                                // Sequence and chunk count are little-endian 16-bit values; the
                                // first packet seeds the expected sequence, and a packet with any
                                // other number is skipped but still acknowledged with the number
                                // expected.
                                UInt32 Sequ = (UInt32)(data[1] | (data[2] << 8));
                                UInt32 Chunks = (UInt32)(data[3] | (data[4] << 8));

                                if (lastSequ == -1) lastSequ = Sequ;
                                if (lastSequ == Sequ)
                                {
                                    // Records sit 22 bytes apart from offset 5, of which the first
                                    // 17 are read, and a record is taken only if those 17 bytes
                                    // fit in the packet.
                                    for (UInt32 ptr = 5; Chunks > ptr && ptr + 17 <= (UInt32)data.Length; )
                                    {
                                        UInt32 Speed = (UInt32)(data[ptr] | (data[ptr + 1] << 8));
                                        // Cast to UInt32 before widening, so a top byte of 0x80 or
                                        // more, which makes the int negative, stays a large
                                        // positive distance.
                                        UInt64 Distance = (UInt32)(data[ptr + 2] | (data[ptr + 3] << 8) | (data[ptr + 4] << 16) | (data[ptr + 5] << 24));
                                        // The signed high byte sign-extends the slope, e.g. bytes
                                        // 0x10 and 0xFF give 16 | -256 = -240.
                                        Int32 SlopeX = data[ptr + 6] | (((SByte)data[ptr + 7]) << 8);
                                        Int32 SlopeY = data[ptr + 8] | (((SByte)data[ptr + 9]) << 8);
                                        Char Crane_Orientation = (Char)data[ptr + 10];
                                        SByte Hook_X = (SByte)data[ptr + 11];
                                        SByte Lok_Speed = (SByte)data[ptr + 12];
                                        SByte Accu_Percent = (SByte)data[ptr + 13];
                                        SByte RSSI = (SByte)data[ptr + 14];
                                        UInt32 RailVoltage = (UInt32)(data[ptr + 15] | (data[ptr + 16] << 8));
                                        ptr += 22;

                                        SensorData.Set_SensorData(Speed, Distance, SlopeX, SlopeY, Lok_Speed, RailVoltage);

                                        if (Distance == 0) 
                                            isDistanceReset = true;
                                    }
                                    // Advances modulo 65536, e.g. 65530 plus 10 chunks gives 4.
                                    lastSequ = (lastSequ + Chunks) & 0xFFFF;
                                }
                                UDP_Send_Ack(UdpClient, RemoteIpEndPoint.Address, MW_SocketID, (UInt32)(lastSequ));
                                if (!isConfigRead)
                                    Send_Read_Config();
                                if (!isDistanceReset)
                                    Send_ResetDistance();
                                if (!isCalibration)
                                    Send_Calibration();
                            }
                            break;

                        case 0x02: // CV-Daten
                            {
                                if (data.Length < 3) break;
                                Byte cmd = data[1];
                                Byte Len = data[2];

                                switch (cmd)
                                {
                                    case (byte)'`':
                                        {
                                            // The config reply must be at least 77 bytes long; the
                                            // version bytes at offsets 3 to 5 become a dotted
                                            // string such as 1.2.3, and an auto flag counts as
                                            // true only when it is exactly 1.
                                            if (data.Length < 77) break;
                                            var Protocol_Version_U = data[3];
                                            var Protocol_Version_P = data[4];
                                            var Protocol_Version_K = data[5];
                                            var Lok1_Adress = data[70];
                                            var Lok2_Adress = data[71];
                                            var DCC_Address = (UInt32)(data[72] | (data[73] << 8));
                                            var Lok_Address = (UInt32)(data[74] | (data[75] << 8));
                                            var Lok_Address_Auto = data[76];
                                            var Version_Str = Protocol_Version_U.ToString("0") + "." + Protocol_Version_P.ToString("0") + "." + Protocol_Version_K.ToString("0");

                                            MainActivity.Set_Config(DCC_Address, Lok_Address, (Lok_Address_Auto == 1), Version_Str);

                                            isConfigRead = true;
                                            isDistanceReset = true;
                                            isCalibration = true;
                                        }
                                        break;

                                    default:
                                        break;
                                }
                            }
                            break;
                    }
                }
                else
                {
                    if (MW_IPAddress == null)
                    {
                        MW_IPAddress = RemoteIpEndPoint.Address;
                    }
                }
            }

            UdpClient.Close();
            // Cleared so the next discovery accepts whichever sender answers first.
            MW_IPAddress = null;
            // After a timeout the loop rebinds by rediscovering; after Close it ends.
            if (!abort)
                Discover(false);
        }

        void UDP_Send_Ack(UdpClient UdpClient, IPAddress IPAddress, byte SocketID, UInt32 AckNo)
        {
            // Ack packet: type 8 with the socket id, then the sequence number low byte first; it
            // goes out from the receiving socket, so unlike commands its source port is 55555.
            byte[] data = new byte[3] { (byte)((SocketID << 4) | 0x08), (byte)(AckNo & 0xFF), (byte)(AckNo >> 8) };

            UdpClient.Send(data, data.Length, new IPEndPoint(IPAddress, UDP_TargetPort));
        }

        public void Close()
        {
            // The receive loop checks this once per poll, then closes its socket without
            // rediscovering.
            abort = true;
        }
    }
}
