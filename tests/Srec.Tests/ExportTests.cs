namespace torneTec.EIF.Tools.Tests
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using torneTec.EIF.Dataobject.Definitions;
    using Xunit;

    /// <summary>
    /// Tests of the exporter: <see cref="Srec.Export"/> and <see cref="Srec.ReplaceBytesAt"/>. Every
    /// test that touches the tool-wide line size stays in this class, so none runs in parallel.
    /// </summary>
    public class ExportTests
    {
        private static readonly List<byte> Bytes = Enumerable.Range(0, 40).Select(i => (byte)i).ToList();

        /// <summary>
        /// Exports the test bytes at 0x1000 as text with "\n" line ends.
        /// </summary>
        private static string Export(uint srecLineDataSize)
        {
            MemoryStream buffer = new MemoryStream();
            StreamWriter writer = new StreamWriter(buffer) { NewLine = "\n" };
            Assert.True(Srec.Export(writer, 0x1000, Bytes, srecLineDataSize));
            writer.Flush();
            return Encoding.ASCII.GetString(buffer.ToArray());
        }

        [Fact]
        public void WritesS3Lines()
        {
            // Expected text from srec_cat -output_block_size=16, without header, count or start records.
            Assert.Equal(
                "S31500001000000102030405060708090A0B0C0D0E0F62\n" +
                "S31500001010101112131415161718191A1B1C1D1E1F52\n" +
                "S30D000010202021222324252627A6\n", Export(16));
        }

        [Fact]
        public void ToolLineSizeOverridesCallers()
        {
            EIFMGR.Tool.Program.SetSrecLineDataSize(32);
            try
            {
                // Expected text from srec_cat -output_block_size=32.
                Assert.Equal(
                    "S32500001000000102030405060708090A0B0C0D0E0F101112131415161718191A1B1C1D1E1FDA\n" +
                    "S30D000010202021222324252627A6\n", Export(16));
            }
            finally
            {
                EIFMGR.Tool.Program.SetSrecLineDataSize(0);
            }
        }

        [Fact]
        public void ImportReadsExportBack()
        {
            MemoryRecorder memory = new MemoryRecorder();

            Assert.True(Srec.Import(new Container().Add(memory), Recorder.Text(Export(16)), "C", new Container()));
            Assert.Equal(new List<string> { "memory 4096 " + System.Convert.ToHexString(Bytes.ToArray()) }, memory.Log);
        }

        [Theory]
        [InlineData(false, new byte[] { 0, 0xAB, 0xCD, 3 })]
        [InlineData(true, new byte[] { 0, 0xCD, 0xAB, 3 })]
        public void ReplacesBytesAtOffset(bool littleEndian, byte[] expected)
        {
            List<byte> src = new List<byte> { 0, 1, 2, 3 };

            Srec.ReplaceBytesAt(ref src, 1, new List<byte> { 0xAB, 0xCD }, littleEndian);
            Assert.Equal(expected, src);
        }
    }
}
