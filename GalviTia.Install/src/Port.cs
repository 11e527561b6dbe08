/*
 * Finds a random TCP port that can currently be bound on every IPv4 address, drawing candidates
 * until one binds.
 */
namespace GalviTia.Install
{
    using System;
    using System.Net.Sockets;
    using System.Net;

    public class Port
    {
        /// <summary>
        /// A bind succeeds only when no other socket holds the port. The probe socket is closed
        /// either way, so the port is released again.
        /// </summary>
        public static Boolean IsAvailable(Int32 port)
        {
            Socket tcpSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.IP);

            Boolean available = false;
            try
            {
                tcpSocket.Bind(new IPEndPoint(IPAddress.Any, port));
                available = true;
            }
            catch
            {
                available = false;
            }
            finally
            {
                tcpSocket.Close();
            }
            return available;
        }

        public static Int32 Next()
        {
            return Next(1024, 65535);
        }

        public static Int32 Next(Int32 min, Int32 max)
        {
            Random r = new Random();
            // The maximum is exclusive. If no port in the range is free, the loop never ends.
            Int32 i = r.Next(min, max);

            while (!IsAvailable(i))
            {
                i = r.Next(min, max);
            }
            return i;
        }
    }
}
