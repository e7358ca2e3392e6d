/*
 * Plays the ThinkGear Connector with a TcpListener on loopback and drives a
 * ThinkGearSocketConnector at it. Every event is recorded through an inline
 * SynchronizationContext. The tests cover a normal close with packets split across writes, a
 * cancel through EndConnect, and a refused connection that reports a SocketException. Each test
 * waits on completed before reading what the connector's thread recorded.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Alchemy.Hardware;
using Alchemy.Hardware.Neurosky.ThinkGear;
using Xunit;

namespace BrainYogaJournal.Tests
{
    public class ThinkGearSocketConnectorTests
    {
        /// <summary>
        /// Raises the posted events on the parser's thread at once, so they arrive in order.
        /// </summary>
        private class InlineContext : SynchronizationContext
        {
            /// <summary>
            /// Runs the callback on the posting thread, so events are added in arrival order.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state)
            {
                d(state);
            }
        }

        /// <summary>
        /// xUnit creates a new instance for each test, so these start empty every time. The
        /// connector's thread fills them, and the test reads them only after completed is set.
        /// </summary>
        private readonly List<EsenseEventArgs> packets = new List<EsenseEventArgs>();
        private readonly ManualResetEvent completed = new ManualResetEvent(false);
        private ConnectionCompletedEventArgs completion;

        /// <summary>
        /// A listener on a free loopback port, playing the ThinkGear Connector service.
        /// </summary>
        private static TcpListener StartService()
        {
            // Port 0 lets the OS pick a free port, which PortOf then reads back.
            TcpListener service = new TcpListener(IPAddress.Loopback, 0);
            service.Start();
            return service;
        }

        private static int PortOf(TcpListener service)
        {
            return ((IPEndPoint)service.LocalEndpoint).Port;
        }

        private ThinkGearSocketConnector Connect(int port)
        {
            // Set on the test thread before the connector is built and started.
            SynchronizationContext.SetSynchronizationContext(new InlineContext());
            ThinkGearSocketConnector connector = new ThinkGearSocketConnector(7, "127.0.0.1", port);
            connector.PacketReceived += e => packets.Add((EsenseEventArgs)e);
            connector.ConnectionCompleted += e => { completion = e; completed.Set(); };
            connector.BeginConnect(5000);
            return connector;
        }

        [Fact]
        public void PacketsArriveInOrderUntilTheServiceCloses()
        {
            TcpListener service = StartService();
            Connect(PortOf(service));
            string request;
            using (TcpClient client = service.AcceptTcpClient())
            {
                NetworkStream stream = client.GetStream();
                byte[] buffer = new byte[256];
                // A single Read is taken as the whole configuration request that the connector
                // sends first, and it is checked below.
                request = Encoding.UTF8.GetString(buffer, 0, stream.Read(buffer, 0, buffer.Length));
                // The third packet is split over two writes, as a stream may deliver it.
                foreach (string part in new[] { "{\"eSense\":{\"attention\":53,\"meditation\":47},\"poorSignalLevel\":0}\r{\"blinkStrength\":80}\r{\"poorSig",
                    "nalLevel\":200}\r{\"eSense\":{\"attention\":61,\"meditation\":70},\"poorSignalLevel\":25}\r" })
                {
                    // Messages end in \r, and the third is cut mid-key. The 200 ms pause makes
                    // each part arrive separately, so the parser has to join them.
                    byte[] reply = Encoding.UTF8.GetBytes(part);
                    stream.Write(reply, 0, reply.Length);
                    Thread.Sleep(200);
                }
            }
            // Closing the client ends the stream, and the connector completes with neither
            // Canceled nor an error.
            service.Stop();

            Assert.True(completed.WaitOne(5000));
            Assert.Equal("{\"enableRawOutput\": false, \"format\": \"Json\"}", request);
            Assert.Equal(3, packets.Count);
            Assert.Equal(new[] { 53, 47, 0 }, new[] { packets[0].Attention, packets[0].Meditation, packets[0].PoorSignal });
            // The blinkStrength message raises no packet, which is why four messages give three. A
            // message with only poorSignalLevel reports int.MaxValue for attention and meditation.
            Assert.Equal(new[] { int.MaxValue, int.MaxValue, 200 }, new[] { packets[1].Attention, packets[1].Meditation, packets[1].PoorSignal });
            Assert.Equal(new[] { 61, 70, 25 }, new[] { packets[2].Attention, packets[2].Meditation, packets[2].PoorSignal });
            Assert.All(packets, p => Assert.Equal(7, p.TaskId));
            Assert.Equal(7, completion.TaskId);
            Assert.False(completion.Canceled);
            Assert.Null(completion.Error);
        }

        [Fact]
        public void EndConnectCompletesAsCanceled()
        {
            TcpListener service = StartService();
            ThinkGearSocketConnector connector = Connect(PortOf(service));
            using (TcpClient client = service.AcceptTcpClient())
            {
                // A second BeginConnect while one is running throws ArgumentException, and the
                // running connection carries on.
                Assert.Throws<ArgumentException>(() => connector.BeginConnect(5000));
                connector.EndConnect();
                Assert.True(completed.WaitOne(5000));
            }
            service.Stop();

            Assert.True(completion.Canceled);
            Assert.Null(completion.Error);
        }

        [Fact]
        public void NothingListeningCompletesWithAnError()
        {
            // Binding and then stopping yields a port with nothing listening, so the connection is
            // refused.
            TcpListener unused = StartService();
            int port = PortOf(unused);
            unused.Stop();

            Connect(port);

            // The wait is longer here, leaving room for the refused connect to be reported.
            Assert.True(completed.WaitOne(10000));
            Assert.False(completion.Canceled);
            Assert.IsType<SocketException>(completion.Error);
            Assert.Empty(packets);
        }
    }
}
