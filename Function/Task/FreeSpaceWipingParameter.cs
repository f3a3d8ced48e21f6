namespace QUALERIO.Function.Task
{
    /// <summary>
    /// What a free-space wipe overwrites.
    /// </summary>
    public class FreeSpaceWipingParameter
    {
        public bool EraseFreeSpace { get; set; }

        public bool EraseClusterTips { get; set; }

        public bool EraseMFTRecords { get; set; }
    }
}
