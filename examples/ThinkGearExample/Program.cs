// Reads a ThinkGear Connector with ThinkGearSocketConnector: prints each packet's readings, then
// how the connection ended. Usage: ThinkGearExample.exe [HOST] [PORT]
using System;
using System.Threading;
using Alchemy.Hardware;
using Alchemy.Hardware.Neurosky.ThinkGear;

namespace ThinkGearExample
{
    internal static class Program
    {
        /// <summary>
        /// Raises the connector's events on its own thread as they are posted, so they print in
        /// the order they arrived.
        /// </summary>
        private class InOrder : SynchronizationContext
        {
            /// <summary>
            /// The base SynchronizationContext.Post queues to the thread pool, where two callbacks
            /// could run out of order. Calling the callback straight away keeps the printing in
            /// arrival order.
            /// </summary>
            public override void Post(SendOrPostCallback callback, object state)
            {
                callback(state);
            }
        }

        private static int Main(string[] args)
        {
            // The host defaults to loopback and the port to 13854. A non-numeric port argument
            // makes int.Parse throw before anything connects.
            string host = args.Length > 0 ? args[0] : "127.0.0.1";
            int port = args.Length > 1 ? int.Parse(args[1]) : 13854;
            // Main blocks on this event, and only the ConnectionCompleted handler sets it. Exit
            // therefore waits for the connector to report an end.
            ManualResetEvent ended = new ManualResetEvent(false);
            int exitCode = 0;

            // Installed on this thread before the connector is created or started, so InOrder is
            // the current context during those calls.
            SynchronizationContext.SetSynchronizationContext(new InOrder());
            // The first argument comes back as TaskId on every event args object, as the tests
            // check with 7.
            ThinkGearSocketConnector connector = new ThinkGearSocketConnector(1, host, port);
            connector.PacketReceived += e =>
            {
                EsenseEventArgs esense = (EsenseEventArgs)e;
                // Readings missing from a packet arrive as int.MaxValue, and Show prints them as a
                // dash.
                Console.WriteLine("attention {0}, meditation {1}, poor signal {2}", Show(esense.Attention), Show(esense.Meditation), Show(esense.PoorSignal));
            };
            connector.ConnectionCompleted += e =>
            {
                if (e.Canceled)
                    Console.WriteLine("canceled");
                else if (e.Error != null)
                {
                    Console.WriteLine("error: " + e.Error.Message);
                    exitCode = 1;
                }
                else
                    Console.WriteLine("closed");
                ended.Set();
            };
            Console.CancelKeyPress += (sender, e) =>
            {
                // Cancelling the keypress keeps the process alive. EndConnect can then raise
                // ConnectionCompleted as canceled, which sets ended and returns exit code 0.
                e.Cancel = true;
                connector.EndConnect();
            };

            connector.BeginConnect(15000);
            ended.WaitOne();
            return exitCode;
        }

        private static string Show(int value)
        {
            return value == int.MaxValue ? "-" : value.ToString();
        }
    }
}
