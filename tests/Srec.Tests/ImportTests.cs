/*
 * Feeds SREC text to Srec.Import through Recorder.Text and checks the calls that Import makes on
 * the handle's data objects. A MemoryRecorder that shares the Recorder's log puts memory, segment,
 * symbol and parameter calls into one list, so their relative order is tested.
 */
namespace torneTec.EIF.Tools.Tests
{
    using System.Collections.Generic;
    using torneTec.EIF.Dataobject.Definitions;
    using Xunit;

    /// <summary>
    /// Tests of <see cref="Srec.Import"/>.
    /// </summary>
    public class ImportTests
    {
        /// <summary>
        /// The last section is flushed after the read, so it follows the "_start" symbol.
        /// </summary>
        [Fact]
        public void ImportsHeaderSectionsAndStart()
        {
            Recorder recorder = new Recorder();
            // Sharing one Log list merges memory calls into the same ordered record as the other
            // calls.
            MemoryRecorder memory = new MemoryRecorder { Log = recorder.Log };
            Container handle = new Container().Add(recorder).Add(memory);
            Dataobject.Definitions.Symbol.Flags symbolFlags = new Dataobject.Definitions.Symbol.Flags();
            Container flags = new Container().Add(symbolFlags);
            string file =
                "S01C000053414D504C4550524F4752414D4E414D4531323330313032305F\n" +
                "S107010001020304ED\n" +
                "S10501040506EA\n" +
                "S1060200AABBCCC6\n" +
                "S9030100FB\n";

            // "CODE" is expected back as the name of every segment.
            Assert.True(Srec.Import(handle, Recorder.Text(file), "CODE", flags));

            // The records at 256 and 260 join into one 6-byte section at 256. Each section's
            // segment follows its memory, with type 0 and the section address as its memory
            // address. The record at 512 is not contiguous, so it starts a new section.
            Assert.Equal(new List<string>
            {
                "param name=SAMPLEPROGRAMNAME123",
                "param name.s19=SAMPLEPROGRAMNAME123",
                "param version=01.02",
                "param version.s19=01.02",
                "memory 256 010203040506",
                "segment CODE 256 6 0 256",
                "symbol _start 256 0",
                "memory 512 AABBCC",
                "segment CODE 512 3 0 512",
            }, recorder.Log);
            // Import hands the symbol a different container than the flags passed in, yet that
            // container still holds the same Flags object.
            Assert.NotSame(flags, recorder.SymbolFlags);
            Assert.Same(symbolFlags, recorder.SymbolFlags.Get<Dataobject.Definitions.Symbol.Flags>());
            // The progress handle that the recorder returns, 7, is the one used for the message
            // and for the release.
            Assert.Equal(new List<string> { "get Importer.Srec", "message 7 Importing SREC content ...", "release 7" }, recorder.Progress);
        }

        /// <summary>
        /// Each case lists the expected log entries joined by "|".
        /// </summary>
        [Theory]
        // No memory in the handle: the segment's last argument is null.
        [InlineData(false, "S1060200AABBCCC6\n", "segment C 512 3 0 null")]
        // A header under 22 bytes has no version parts.
        [InlineData(true, "S01800004E414D453031323334353637383941424344454637ED\n", "param name=NAME0123456789ABCDEF|param name.s19=NAME0123456789ABCDEF|param version=x.x|param version.s19=x.x")]
        // A blank line ends the read.
        [InlineData(true, "S1060200AABBCCC6\n\nS10501040506EA\n", "memory 512 AABBCC|segment C 512 3 0 512")]
        // Lines that do not start with S are skipped.
        [InlineData(true, "S1060200AABBCCC6\n:0000\nS10501040506EA\n", "memory 512 AABBCC|segment C 512 3 0 512|memory 260 0506|segment C 260 2 0 260")]
        // S2/S8 and S3/S7 give 3- and 4-byte addresses; S5 and S6 counts are passed over.
        [InlineData(true, "S20601234511225D\nS30689ABCDEF33D6\nS5030003F9\nS60401234592\nS80401234592\nS70589ABCDEF0A\n", "memory 74565 1122|segment C 74565 2 0 74565|symbol _start 74565 0|symbol _start 2309737967 0|memory 2309737967 33|segment C 2309737967 1 0 2309737967")]
        public void ImportsEachRecordKind(bool withMemory, string file, string expected)
        {
            Recorder recorder = new Recorder();
            Container handle = new Container().Add(recorder);
            if (withMemory)
            {
                // The memory recorder is added only for cases that expect memory calls.
                handle.Add(new MemoryRecorder { Log = recorder.Log });
            }

            Assert.True(Srec.Import(handle, Recorder.Text(file), "C", new Container()));
            Assert.Equal(expected, string.Join("|", recorder.Log));
        }

        [Fact]
        public void RefusesNullStreamAndEmptyFirstLine()
        {
            Assert.False(Srec.Import(new Container(), null, "C", new Container()));
            // An empty first line is refused, even though a valid record follows it.
            Assert.False(Srec.Import(new Container(), Recorder.Text("\nS1060200AABBCCC6\n"), "C", new Container()));
        }
    }
}
