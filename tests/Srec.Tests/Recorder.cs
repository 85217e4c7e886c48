/*
 * Test doubles that turn each call from Import into a line of text. Recorder takes segment,
 * symbol, parameter and progress calls; MemoryRecorder takes memory calls. Tests point
 * MemoryRecorder.Log at Recorder.Log, so all calls land in one list in call order.
 */
namespace torneTec.EIF.Tools.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using torneTec.EIF.Dataobject.Definitions;
    using torneTec.EIF.Dataobject.Definitions.Memory;
    using torneTec.EIF.Dataobject.Definitions.Parameter;
    using torneTec.EIF.Dataobject.Definitions.Segment;
    using torneTec.EIF.Dataobject.Definitions.Symbol;
    using torneTec.EIF.Messages.Definitions.Interfaces;

    /// <summary>
    /// Records what Import hands to the segment, symbol, parameter and progress objects of a handle.
    /// </summary>
    public class Recorder : ISegment, ISymbol, IParameter, IFMessagesProgress
    {
        public List<string> Log = new List<string>();
        /// <summary>
        /// Progress calls go to a separate list, so Log stays free of them.
        /// </summary>
        public List<string> Progress = new List<string>();
        /// <summary>
        /// The flags container from the last symbol call, kept so that tests can compare its
        /// identity and contents.
        /// </summary>
        public Container SymbolFlags;

        public void Add(string name, string address, string size, Container flags, int type, string memoryAddress)
        {
            // A null memory address is written as "null", which is how the segment of a handle
            // without memory shows up.
            this.Log.Add("segment " + name + " " + address + " " + size + " " + type + " " + (memoryAddress ?? "null"));
        }

        public void Add(string name, string address, string size, Container flags)
        {
            this.SymbolFlags = flags;
            this.Log.Add("symbol " + name + " " + address + " " + size);
        }

        public void SetParam<T>(Container handle, string name, T value, Container flags)
        {
            this.Log.Add("param " + name + "=" + value);
        }

        public int GetProgressHandle(string name, int parentHandle)
        {
            this.Progress.Add("get " + name);
            // A fixed handle, 7, lets tests expect exactly "message 7" and "release 7".
            return 7;
        }

        public void AddMessage(int handle, int level, string id, string text)
        {
            this.Progress.Add("message " + handle + " " + text);
        }

        public void ReleaseProgressHandle(int handle)
        {
            this.Progress.Add("release " + handle);
        }

        /// <summary>
        /// Gives a reader over ASCII text.
        /// </summary>
        public static StreamReader Text(string text)
        {
            // Wraps ASCII bytes in a memory stream; the caller owns the returned reader.
            return new StreamReader(new MemoryStream(Encoding.ASCII.GetBytes(text)));
        }
    }

    /// <summary>
    /// Records the memory sections that Import adds, into a shared log.
    /// </summary>
    public class MemoryRecorder : IMemory
    {
        /// <summary>
        /// Tests replace this list with a Recorder's Log to merge the call order.
        /// </summary>
        public List<string> Log = new List<string>();

        public void Add(uint address, List<byte> data, Container flags)
        {
            // The address is written in decimal and the bytes as uppercase hex with no separators;
            // for example, bytes 0xAA, 0xBB, 0xCC at 512 give "memory 512 AABBCC".
            this.Log.Add("memory " + address + " " + Convert.ToHexString(data.ToArray()));
        }
    }
}
