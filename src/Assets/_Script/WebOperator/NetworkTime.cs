using System;
using System.Buffers.Binary;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

namespace NTP
{
    //asks the NTP server (WebOperatorFunctions.Server_Address, over UDP) for the time; an answer sets Game_Timer.Has_Update_Time
    public class NetworkTime
    {
        private static NetworkTime instance;

        public static NetworkTime GetInstance()
        {
            if (instance == null)
                instance = new NetworkTime();
            return instance;
        }

        //local time; with no answer the game clock as it is
        public DateTime GetNetworkTime()
        {
            // Can block the caller for up to the 1000 ms receive timeout; any exception, including
            // that timeout, falls through to the game clock.
            try
            {
                string address = WebOperator.WebOperatorFunctions.Server_Address;
                int colon = address.LastIndexOf(':');
                using (UdpClient udp = new UdpClient())
                {
                    udp.Client.ReceiveTimeout = 1000;
                    udp.Connect(address.Substring(0, colon), int.Parse(address.Substring(colon + 1)));
                    byte[] data = new byte[48];
                    data[0] = 0x1B; //LI 0, version 3, client mode
                    udp.Send(data, data.Length);
                    IPEndPoint from = null;
                    data = udp.Receive(ref from);
                    if (data.Length >= 48)
                    {
                        // Bytes 40 to 47 are the transmit timestamp: whole seconds since 1900,
                        // then a fraction in units of 2^-32 s.
                        ulong seconds = BinaryPrimitives.ReadUInt32BigEndian(data.AsSpan(40));
                        ulong fraction = BinaryPrimitives.ReadUInt32BigEndian(data.AsSpan(44));
                        // fraction * TicksPerSecond >> 32 turns the fraction into ticks:
                        // 0x80000000 gives 5,000,000 ticks, half a second. Both products fit in
                        // ulong.
                        DateTime utc = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc)
                            .AddTicks((long)(seconds * TimeSpan.TicksPerSecond + (fraction * TimeSpan.TicksPerSecond >> 32)));
                        Game_Timer.Has_Update_Time = true;
                        return utc.ToLocalTime();
                    }
                }
            }
            catch (Exception e)
            {
                Debug.Log("NTP: " + e.Message);
            }
            return Game_Timer.GameTimer;
        }
    }
}
