namespace torneTec.EIF.Tools
{
    using torneTec.EIF.Messages.Definitions;
    using System;
    using torneTec.EIF.Dataobject.Definitions;
    using System.Linq;
    using torneTec.EIF.Messages.Definitions.Interfaces;
    using System.Collections;
    using System.Collections.Generic;
    using torneTec.EIF.Dataobject.Definitions.Segment;
    using torneTec.EIF.Dataobject.Definitions.Symbol;
    using torneTec.EIF.Dataobject.Definitions.Memory;
    using torneTec.EIF.Dataobject.Definitions.Parameter;

    /// <summary>
    /// Provides methods to import/export SREC format files.
    /// </summary>
    public class Srec
    {
        #region Importer

        /// <summary>
        /// Imports an ASCII SREC file as memory information.
        /// </summary>
        /// <param name="handle">The EI framework object handle (Container).</param>
        /// <param name="stream">The <see cref="System.IO.StreamReader"/> to read from.</param>
        /// <param name="segmentName">The segment name.</param>
        /// <param name="flags">The global flags (Container).</param>
        /// <returns>True on successful import; false on unsuccessful import.</returns>
        public static bool Import(Container handle, System.IO.StreamReader stream, string segmentName, Container flags)
        {
            SrecLine[] slrs = null;
            List<byte> sectionBytes = new List<byte>();
            uint sectionStartAddress = 0x0;
            uint sectionEndAddress = 0x0;

            ISegment segment = handle.Get<ISegment>();
            IMemory memory = handle.Get<IMemory>();
            ISymbol symbol = handle.Get<ISymbol>();
            IParameter parameter = handle.Get<IParameter>();
            IFMessagesProgress progress = handle.Get<IFMessagesProgress>() ?? new IFMessagesProgressDefault();

            if (null == stream)
            {
                return false;
            }

            // Read first line.
            if (null == (slrs = GetNextSrecLine(stream)))
            {
                return false;
            }

            // The progress handle is taken only after the first record was read, so the early
            // returns need no release.
            int taskId = progress.GetProgressHandle("Importer.Srec", 0);
            progress.AddMessage(taskId, 0, "torneTec.EIF.Tools.Srec.Import.Progress", "Importing SREC content ...");

            // The handle is released even when a malformed line makes the read throw.
            try
            {
                // While read
                do
                {
                    switch (slrs[0].RecordType)
                    {
                        case 0: // Header record...

                            if (0 != slrs[0].Data.Length)
                            {
                                string name = string.Empty;
                                string ver1 = "x";
                                string ver2 = "x";

                                // The header data is split as up to 20 name characters, then two
                                // 2-character version parts at offsets 20 and 22. A missing part stays
                                // "x", so a short header gives a version of "x.x".
                                if (20 <= slrs[0].Data.Length)
                                {
                                    name = new string(slrs[0].Data, 0, 20);
                                }
                                else
                                {
                                    name = new string(slrs[0].Data, 0, slrs[0].Data.Length);
                                }

                                if (22 <= slrs[0].Data.Length)
                                {
                                    ver1 = new string(slrs[0].Data, 20, 2);
                                }

                                if (24 <= slrs[0].Data.Length)
                                {
                                    ver2 = new string(slrs[0].Data, 22, 2);
                                }

                                if (null != parameter)
                                {
                                    parameter.SetParam<string>(handle, "name", name, flags);
                                    parameter.SetParam<string>(handle, "name.s19", name, flags);
                                    parameter.SetParam<string>(handle, "version", ver1 + "." + ver2, flags);
                                    parameter.SetParam<string>(handle, "version.s19", ver1 + "." + ver2, flags);
                                }
                            }

                            break;
                        case 1: // Section record...
                        case 2:
                        case 3:

                            // If address is continous...
                            if (sectionEndAddress == slrs[0].Address)
                            {
                                sectionBytes.AddRange(ConvertCharToByteIEnumerable(slrs[0].Data));

                                // Update the section end address...
                                sectionEndAddress = sectionStartAddress + (uint)sectionBytes.Count;
                            }
                            else
                            {

                                // The finished section is flushed before it is replaced, so the memory
                                // and segment entries follow the order in which the sections appear in
                                // the file.
                                if (0 < sectionBytes.Count)
                                {
                                    if (null != memory)
                                    {
                                        memory.Add(sectionStartAddress, sectionBytes, flags);

                                        if (null != segment)
                                        {
                                            // With memory present the start address is passed as the
                                            // last argument; without memory that argument is null.
                                            segment.Add(segmentName, sectionStartAddress.ToString(), sectionBytes.Count.ToString(), flags, 0, sectionStartAddress.ToString());
                                        }
                                    }
                                    else if (null != segment)
                                    {
                                        segment.Add(segmentName, sectionStartAddress.ToString(), sectionBytes.Count.ToString(), flags, 0, null);
                                    }

                                }

                                // Initialize new section with current SREC data...
                                sectionBytes = ConvertCharToByteIEnumerable(slrs[0].Data).ToList();
                                sectionStartAddress = slrs[0].Address;

                                // Update the section end address...
                                sectionEndAddress = sectionStartAddress + (uint)sectionBytes.Count;
                            }

                            break;
                        case 7: // Parse symbole...
                        case 8:
                        case 9:
                            Container symbolFlags = null;

                            if (null != symbol)
                            {
                                // The symbol flags are a copy of the global flags with the symbol
                                // flags added, so the caller's flags are left as they were.
                                symbolFlags = flags.Clone().Add(flags.Get<Flags>());
                                // A termination record's address is stored as the "_start" symbol; if
                                // several appear, each one is added again under the same name.
                                symbol.Add("_start", slrs[0].Address.ToString(), "0", symbolFlags);
                            }

                            break;
                        default: // No more useful records...
                            break;
                    }

                    // Read next line.
                    slrs = GetNextSrecLine(stream);

                } while (null != slrs);

                // Add rest of sections if exists...
                if (0 < sectionBytes.Count)
                {
                    if (null != memory)
                    {
                        memory.Add(sectionStartAddress, sectionBytes, flags);

                        if (null != segment)
                        {
                            segment.Add(segmentName, sectionStartAddress.ToString(), sectionBytes.Count.ToString(), flags, 0, sectionStartAddress.ToString());
                        }
                    }
                    else if (null != segment)
                    {
                        segment.Add(segmentName, sectionStartAddress.ToString(), sectionBytes.Count.ToString(), flags, 0, null);
                    }

                }
            }
            finally
            {
                progress.ReleaseProgressHandle(taskId);
            }

            return true;
        }

        /// <summary>
        /// SREC line structure.
        /// </summary>
        private struct SrecLine
        {
            public uint RecordType;
            public uint ByteCount;
            public uint Address;
            public char[] Data;
            public uint Checksum;
            public bool ChecksumOK;
        };

        /// <summary>
        /// Gets the next SREC line.
        /// </summary>
        /// <param name="stream">The <see cref="System.IO.StreamReader"/> to read from.</param>
        /// <returns>SREC line structure.</returns>
        private static SrecLine[] GetNextSrecLine(System.IO.StreamReader stream)
        {
            string line = null;

            do
            {
                // Read whole line.
                line = stream.ReadLine();

                if (null == line)
                {
                    return null;
                }

                // Line is empty.
                if (0 == line.Length)
                {
                    // An empty line ends the read just like end of stream, so any records after a
                    // blank line are never imported.
                    return null;
                }
            }
            while ('S' != line[0]);

            // Lines not starting with 'S' are skipped until a record line or the end is found.
            SrecLine[] slr = new SrecLine[] { new SrecLine() };
            int[] addressSizes = new int[] { 2, 2, 3, 4, 4, 2, 3, 4, 3, 2 };

            // Parse the srec line into the structure...
            slr[0].RecordType = System.UInt32.Parse(line.Substring(1, 1), System.Globalization.NumberStyles.HexNumber);
            slr[0].ByteCount = System.UInt32.Parse(line.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);

            // resolve address size by S-record type...
            int addressSize = addressSizes[slr[0].RecordType];

            // Address width in bytes comes from the record type: S1 and S9 use 2, S2 and S8 use 3,
            // S3 and S7 use 4. For example, "S3" with count 0x15 has a 4-byte address, so the data
            // length is 0x15 - 4 - 1 = 16 bytes.
            slr[0].Address = System.UInt32.Parse(line.Substring(4, addressSize * 2), System.Globalization.NumberStyles.HexNumber);

            // allocate data array...
            slr[0].Data = new char[slr[0].ByteCount - addressSize - 1];

            // read data...
            int offset = 4 + addressSize * 2;
            for (int i = 0; i < slr[0].Data.Length; i++)
            {
                // Each pair of hex digits is stored as a char holding one byte value (0..255), so
                // later code casts it back to byte without loss.
                slr[0].Data[i] = (char)(int.Parse(line.Substring(offset, 2), System.Globalization.NumberStyles.HexNumber));
                offset += 2;
            }

            // Only the rest of the line after the data is read as the checksum, and it is stored
            // without being checked.
            slr[0].Checksum = System.UInt32.Parse(line.Substring(offset), System.Globalization.NumberStyles.HexNumber);

            slr[0].ChecksumOK = false;

            return slr;

        }

        /// <summary>
        /// Converts the char sizes in bytes.
        /// </summary>
        /// <param name="source">The source data.</param>
        /// <returns>Bytes from conversion.</returns>
        private static IEnumerable<byte> ConvertCharToByteIEnumerable(IEnumerable<char> source)
        {
            List<byte> result = new List<byte>();

            foreach (char c in source)
            {
                result.Add((byte)c);
            }

            return result;
        }
        #endregion

        #region Exporter

        /// <summary>
        /// Exports SREC memory content to a file.
        /// </summary>
        /// <param name="stream">The <see cref="System.IO.StreamWriter"/> object to write to.</param>
        /// <param name="address">The memory address to write to.</param>
        /// <param name="content">The list of input data to export.</param>
        /// <param name="srecLineDataSize">The length of the data line in the output file in number of bytes</param>
        /// <returns>true on success; false on unsuccessful write.</returns>
        public static bool Export(System.IO.StreamWriter stream, ulong address, IList<byte> content, uint srecLineDataSize)
        {
            uint numberOfBytes = (uint)content.Count;

            uint srecCount = 0x00000000;
            // A positive global line size overrides the caller's argument; zero keeps the caller's
            // value.
            uint toolSrecLineDataSize = EIFMGR.Tool.Program.GetSrecLineDataSize();
            if (toolSrecLineDataSize > 0)
            {
                srecLineDataSize = toolSrecLineDataSize;
            }

            // Append S-records until input data empty.
            while (srecCount < numberOfBytes)
            {
                byte cnt = 4;
                uint lineDataSize = srecLineDataSize;

                // The last line holds only the remaining bytes, for example 40 bytes at 16 per
                // line give 16, 16 and 8.
                if ((srecCount + srecLineDataSize) > numberOfBytes)
                {
                    lineDataSize = numberOfBytes - srecCount;
                }

                // The count byte is 4 address bytes plus the data plus 1 checksum byte, so 16 data
                // bytes give 0x15. The byte cast wraps when the line size is above 250.
                cnt = (byte)(cnt + lineDataSize + 1);

                List<byte> lineData = new List<byte>();

                lineData.Add(cnt);
                // Only the low 32 bits of the address are written, most significant byte first, as
                // S3 requires.
                lineData.Add((byte)((address & 0xFF000000) >> 24));
                lineData.Add((byte)((address & 0x00FF0000) >> 16));
                lineData.Add((byte)((address & 0x0000FF00) >> 8));
                lineData.Add((byte)(address & 0x000000FF));

                // Append data...
                for (uint i = srecCount + lineDataSize, j = srecCount; j < i; j++)
                {
                    lineData.Add(content[(int)j]);
                }

                // Compute the checksum...
                lineData.Add(ComputeChecksum(lineData));

                stream.WriteLine(CreateSrecLine(lineData));

                address += lineDataSize;
                srecCount += lineDataSize;
            }

            return true;
        }

        private static byte ComputeChecksum(List<byte> lineData)
        {
            byte sum = 0x00;

            for (int i = 0; i < lineData.Count; i++)
            {
                sum = (byte)(sum + lineData[i]);
            }

            // The checksum is the one's complement of the low byte of the sum, so the sum of all
            // bytes in the line plus the checksum is 0xFF.
            sum = (byte)~sum;

            return sum;
        }

        private static string CreateSrecLine(IEnumerable<byte> source)
        {
            // Every line is written as an S3 record; no header or termination record is written
            // here.
            string result = "S3";

            foreach (byte b in source)
            {
                result += b.ToString("X2");
            }

            return result;
        }


        /// <summary>
        /// Replaces bytes at a specific offset.
        /// <param name="src">the source list</param>
        /// <param name="offset">int offset of the src list</param>
        /// <param name="newBytes">The bytes to replace</param>
        /// <param name="littleEndian">true -> reverse newBytes</param>
        /// </summary>
        /// <remarks><em>ReplaceBytesAt()</em> does no range or exist Checks!</remarks>
        public static void ReplaceBytesAt(ref List<byte> src, int offset, List<byte> newBytes, bool littleEndian)
        {
            if (littleEndian == true)
            {
                // Reversing changes the caller's list in place.
                newBytes.Reverse();
            }

            for (int i = offset; i < (offset + newBytes.Count); i++)
            {
                src[i] = newBytes[i - offset];
            }
        }
        #endregion
    }
}
