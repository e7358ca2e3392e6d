// Stand-in for NeuroSky's ThinkGear Connector, the service that reads the headset and serves its
// readings on a local TCP port. It speaks the same socket protocol, but its readings come from a
// file: one line a packet, "attention,meditation,poorSignal", or the poor-signal value alone.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace ThinkGearConnector
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            string readings = null;
            int port = 13854;
            int interval = 1000;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--port")
                    port = int.Parse(args[++i]);
                else if (args[i] == "--interval")
                    interval = int.Parse(args[++i]);
                else
                    readings = args[i];
            }
            if (readings == null)
            {
                Console.Error.WriteLine("usage: ThinkGearConnector.exe READINGS [--port N] [--interval MS]");
                return 2;
            }

            string[] packets = Array.ConvertAll(File.ReadAllLines(readings), ToPacket);
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("Serving {0} packets on 127.0.0.1:{1}", packets.Length, port);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => Serve(client, packets, interval)).Start();
            }
        }

        /// <summary>
        /// Reads the client's request, sends every packet, each ended by a carriage return, one
        /// interval apart, then closes the connection.
        /// </summary>
        private static void Serve(TcpClient client, string[] packets, int interval)
        {
            using (client)
            {
                try
                {
                    NetworkStream stream = client.GetStream();
                    byte[] request = new byte[1024];
                    stream.Read(request, 0, request.Length);
                    foreach (string packet in packets)
                    {
                        byte[] bytes = Encoding.UTF8.GetBytes(packet + "\r");
                        stream.Write(bytes, 0, bytes.Length);
                        Thread.Sleep(interval);
                    }
                }
                catch (IOException)
                {
                    // The client went away first.
                }
            }
        }

        private static string ToPacket(string line)
        {
            string[] values = line.Split(',');
            if (values.Length == 1)
                return string.Format("{{\"poorSignalLevel\":{0}}}", int.Parse(values[0]));
            return string.Format("{{\"eSense\":{{\"attention\":{0},\"meditation\":{1}}},\"poorSignalLevel\":{2}}}",
                int.Parse(values[0]), int.Parse(values[1]), int.Parse(values[2]));
        }
    }
}
