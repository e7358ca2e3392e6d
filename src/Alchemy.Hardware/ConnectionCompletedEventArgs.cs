/*
 * Defines the handler signature and argument type for the end of a parsing task: which task ended,
 * whether it was canceled, and any exception it ended with.
 */
using System;

namespace Alchemy.Hardware
{
    public delegate void ConnectionCompletedEventHandler(ConnectionCompletedEventArgs e);

    public class ConnectionCompletedEventArgs : EventArgs
    {
        public int TaskId { get; set; }
        public Exception Error { get; set; }
        public bool Canceled { get; set; }

        public ConnectionCompletedEventArgs()
        {
        }

        public ConnectionCompletedEventArgs(int taskId, bool canceled, Exception e)
        {
            Error = e;
            Canceled = canceled;
            TaskId = taskId;
        }
    }
}
