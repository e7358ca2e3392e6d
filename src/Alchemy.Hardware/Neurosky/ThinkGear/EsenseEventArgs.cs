namespace Alchemy.Hardware.Neurosky.ThinkGear
{
    public enum EsenseType
    {
        Attention,
        Meditation
    }

    /// <summary>
    /// One ThinkGear packet's eSense readings; a value that the packet did not carry stays
    /// int.MaxValue.
    /// </summary>
    public class EsenseEventArgs : PacketReceivedEventArgs
    {
        public int Attention { get; set; }
        public int Meditation { get; set; }
        public int PoorSignal { get; set; }

        public EsenseEventArgs(int taskId)
            : base(taskId)
        {
            Attention = int.MaxValue;
            Meditation = int.MaxValue;
            PoorSignal = int.MaxValue;
        }
    }
}
