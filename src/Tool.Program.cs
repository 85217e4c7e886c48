namespace EIFMGR.Tool
{
    /// <summary>
    /// Holds the tool-wide settings that the SREC export reads.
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
