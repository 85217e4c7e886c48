/*
 * Reads the SREC file named by the first argument and passes it to Srec.Import, with a handle that
 * holds only this object as its memory, segment, symbol and parameter data object. Import calls
 * back the Add and SetParam methods, which print what they receive. Memory sections are also kept
 * in the order they arrive. After the read, each kept section is written to standard output with
 * Srec.Export. An optional second argument sets the tool-wide line data size, which replaces the
 * 16 passed to Export where it is positive.
 */
namespace torneTec.EIF.Tools.Example
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using torneTec.EIF.Dataobject.Definitions;
    using torneTec.EIF.Dataobject.Definitions.Memory;
    using torneTec.EIF.Dataobject.Definitions.Parameter;
    using torneTec.EIF.Dataobject.Definitions.Segment;
    using torneTec.EIF.Dataobject.Definitions.Symbol;

    /// <summary>
    /// Imports an SREC file into data objects that print what they are given, then exports each
    /// memory section to the console as S3 lines.
    /// </summary>
    public class Example : IMemory, ISegment, ISymbol, IParameter
    {
        /// <summary>
        /// Address and bytes of each memory section, kept in arrival order so that the export
        /// repeats the import's order.
        /// </summary>
        private readonly List<KeyValuePair<uint, List<byte>>> sections = new List<KeyValuePair<uint, List<byte>>>();

        /// <summary>
        /// Runs the example: FILE [LINE_DATA_SIZE].
        /// </summary>
        public static int Main(string[] args)
        {
            // Without a file name, the program prints usage and returns exit code 1.
            if (0 == args.Length)
            {
                Console.WriteLine("Usage: dotnet run --project example -- FILE [LINE_DATA_SIZE]");
                return 1;
            }

            if (1 < args.Length)
            {
                // uint.Parse throws on text that is not a non-negative number; a value of 0 leaves
                // each Export call's own size in force.
                EIFMGR.Tool.Program.SetSrecLineDataSize(uint.Parse(args[1]));
            }

            Example objects = new Example();

            using (StreamReader stream = new StreamReader(args[0]))
            {
                // "code" becomes the name of each segment; a false result, as for an empty first
                // line, ends the run with code 1.
                if (!Srec.Import(new Container().Add(objects), stream, "code", new Container()))
                {
                    Console.WriteLine("Nothing to import.");
                    return 1;
                }
            }

            // Disposing the writer flushes the S3 lines to standard output.
            using (StreamWriter output = new StreamWriter(Console.OpenStandardOutput()))
            {
                foreach (KeyValuePair<uint, List<byte>> section in objects.sections)
                {
                    Srec.Export(output, section.Key, section.Value, 16);
                }
            }

            return 0;
        }

        public void Add(uint address, List<byte> data, Container flags)
        {
            Console.WriteLine("memory 0x{0:X} {1} bytes", address, data.Count);
            this.sections.Add(new KeyValuePair<uint, List<byte>>(address, data));
        }

        /// <summary>
        /// Address and size arrive as decimal text and are printed unchanged.
        /// </summary>
        public void Add(string name, string address, string size, Container flags, int type, string memoryAddress)
        {
            Console.WriteLine("segment {0} at {1}, {2} bytes", name, address, size);
        }

        public void Add(string name, string address, string size, Container flags)
        {
            Console.WriteLine("symbol {0} = {1}", name, address);
        }

        /// <summary>
        /// The value is formatted through its ToString, whatever T is.
        /// </summary>
        public void SetParam<T>(Container handle, string name, T value, Container flags)
        {
            Console.WriteLine("parameter {0} = \"{1}\"", name, value);
        }
    }
}
