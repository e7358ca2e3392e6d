using System;
using System.ComponentModel;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace Alchemy.Hardware.Neurosky.ThinkGear
{
    /// <summary>
    /// Reads eSense packets from the ThinkGear Connector service over its local TCP socket. The
    /// service answers the request with JSON objects, each ended by a carriage return.
    /// </summary>
    public class ThinkGearSocketConnector : StreamParser
    {
        private const string request = "{\"enableRawOutput\": false, \"format\": \"Json\"}";
        private static readonly Regex field = new Regex("\"(attention|meditation|poorSignalLevel)\"\\s*:\\s*(\\d+)");

        /// <summary>
        /// How often, in milliseconds, a waiting read checks whether EndConnect was called.
        /// </summary>
        private const int pollInterval = 100;

        private int taskId;
        private string host;
        private int port;

        public ThinkGearSocketConnector(int taskId, string host, int port)
        {
            this.taskId = taskId;
            this.host = host;
            this.port = port;
        }

        /// <summary>
        /// Starts reading in the background; the connection must be made within timeout
        /// milliseconds.
        /// </summary>
        public void BeginConnect(int timeout)
        {
            BeginParsingTask(taskId, null, new object[] { host, port, timeout });
        }

        public void EndConnect()
        {
            EndParsingTask(taskId);
        }

        /// <summary>
        /// Completes as canceled after EndConnect, with the error when the connection fails or
        /// breaks, and with neither when the service closes the stream.
        /// </summary>
        protected override void ParseStream(AsyncOperation asyncOp)
        {
            int id = GetTaskIdFromAsyncOp(asyncOp);
            Exception error = null;
            Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                ReadPackets(asyncOp, id, socket);
            }
            catch (Exception e)
            {
                error = e;
            }
            finally
            {
                socket.Close();
            }

            bool canceled = ParsingTaskCanceled(id);
            PostCompletion(id, asyncOp, canceled, canceled ? null : error);
        }

        private void ReadPackets(AsyncOperation asyncOp, int id, Socket socket)
        {
            object[] parameters = GetCustomTaskParameters(asyncOp);
            AutoResetEvent done = new AutoResetEvent(false);
            SocketAsyncEventArgs args = new SocketAsyncEventArgs();
            args.Completed += delegate { done.Set(); };
            args.RemoteEndPoint = new DnsEndPoint((string)parameters[0], (int)parameters[1]);
            if (!Completes(socket.ConnectAsync(args), done, id, (int)parameters[2], args))
                return;

            byte[] requestBytes = Encoding.UTF8.GetBytes(request);
            args.SetBuffer(requestBytes, 0, requestBytes.Length);
            if (!Completes(socket.SendAsync(args), done, id, Timeout.Infinite, args))
                return;

            byte[] buffer = new byte[4096];
            args.SetBuffer(buffer, 0, buffer.Length);
            Decoder decoder = Encoding.UTF8.GetDecoder();
            string unfinished = "";
            while (Completes(socket.ReceiveAsync(args), done, id, Timeout.Infinite, args) && args.BytesTransferred > 0)
            {
                char[] chars = new char[decoder.GetCharCount(buffer, 0, args.BytesTransferred)];
                decoder.GetChars(buffer, 0, args.BytesTransferred, chars, 0);
                string[] packets = (unfinished + new string(chars)).Split('\r');
                unfinished = packets[packets.Length - 1];
                for (int i = 0; i < packets.Length - 1; i++)
                    PostEsense(asyncOp, id, packets[i]);
            }
        }

        /// <summary>
        /// Waits for a socket call that pending says is still running. False when EndConnect came
        /// first; throws when the call failed or did not finish within timeout milliseconds.
        /// </summary>
        private bool Completes(bool pending, WaitHandle done, int id, int timeout, SocketAsyncEventArgs args)
        {
            for (int waited = 0; pending && !done.WaitOne(pollInterval); waited += pollInterval)
            {
                if (ParsingTaskCanceled(id))
                    return false;
                if (timeout != Timeout.Infinite && waited >= timeout)
                    throw new TimeoutException("The ThinkGear Connector did not answer within " + timeout + " ms.");
            }
            if (args.SocketError != SocketError.Success)
                throw new SocketException((int)args.SocketError);
            return !ParsingTaskCanceled(id);
        }

        /// <summary>
        /// Posts the packet's readings when it carries eSense or poorSignalLevel; a field it lacks
        /// stays int.MaxValue.
        /// </summary>
        private void PostEsense(AsyncOperation asyncOp, int id, string packet)
        {
            MatchCollection fields = field.Matches(packet);
            if (fields.Count == 0)
                return;

            EsenseEventArgs e = new EsenseEventArgs(id);
            foreach (Match m in fields)
            {
                int value = int.Parse(m.Groups[2].Value);
                if (m.Groups[1].Value == "attention")
                    e.Attention = value;
                else if (m.Groups[1].Value == "meditation")
                    e.Meditation = value;
                else
                    e.PoorSignal = value;
            }
            PostPacket(asyncOp, e);
        }
    }
}
