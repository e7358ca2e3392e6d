/*
 * Carries the id of the task that produced a packet, plus a timestamp taken when the args object
 * is constructed on the posting side, before any handler runs.
 */
using System;
using Alchemy.Helpers;

namespace Alchemy.Hardware
{
    public delegate void PacketReceivedEventHandler(PacketReceivedEventArgs e);

    public class PacketReceivedEventArgs : EventArgs
    {
        public int TaskId { get; set; }
        public DateTime TimeStamp { get; set; }

        public PacketReceivedEventArgs()
        {
            TimeStamp = TimeHelper.GetTimeStamp;
        }

        public PacketReceivedEventArgs(int taskId)
        {
            TaskId = taskId;
            TimeStamp = TimeHelper.GetTimeStamp;
        }
    }
}
