namespace EIFMGR.Tool
{
    /// <summary>
    /// Stand-in for the host tool's program class: holds only the tool-wide SREC line data size
    /// that the export reads.
    /// </summary>
    public static class Program
    {
        private static uint srecLineDataSize = 0;

        /// <summary>
        /// Gets the SREC line data size; 0 keeps each caller's size.
        /// </summary>
        public static uint GetSrecLineDataSize()
        {
            return srecLineDataSize;
        }

        /// <summary>
        /// Sets the SREC line data size that overrides each caller's size where it is positive.
        /// </summary>
        public static void SetSrecLineDataSize(uint size)
        {
            srecLineDataSize = size;
        }
    }
}
