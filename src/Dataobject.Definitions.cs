namespace torneTec.EIF.Dataobject.Definitions
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Holds the objects of an EI framework handle or a set of flags.
    /// </summary>
    public class Container
    {
        private readonly List<object> items = new List<object>();

        /// <summary>
        /// Gets the first held object that is a <typeparamref name="T"/>.
        /// </summary>
        /// <returns>The object found; default where none is held.</returns>
        public T Get<T>()
        {
            return this.items.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Adds an object.
        /// </summary>
        /// <param name="item">The object to add.</param>
        /// <returns>This container, so that calls chain.</returns>
        public Container Add(object item)
        {
            this.items.Add(item);
            return this;
        }

        /// <summary>
        /// Creates a new container that holds the same objects.
        /// </summary>
        /// <returns>The copy; adding to it leaves this container as it is.</returns>
        public Container Clone()
        {
            Container copy = new Container();
            copy.items.AddRange(this.items);
            return copy;
        }
    }
}

namespace torneTec.EIF.Dataobject.Definitions.Memory
{
    using System.Collections.Generic;

    /// <summary>
    /// Memory data object: takes the bytes of a section.
    /// </summary>
    public interface IMemory
    {
        /// <summary>
        /// Adds a section of bytes at an address.
        /// </summary>
        void Add(uint address, List<byte> data, Container flags);
    }
}

namespace torneTec.EIF.Dataobject.Definitions.Segment
{
    /// <summary>
    /// Segment data object: takes the named address ranges.
    /// </summary>
    public interface ISegment
    {
        /// <summary>
        /// Adds a segment; address and size are decimal text, memoryAddress is the address of its
        /// memory section or null where there is no memory.
        /// </summary>
        void Add(string name, string address, string size, Container flags, int type, string memoryAddress);
    }
}

namespace torneTec.EIF.Dataobject.Definitions.Symbol
{
    /// <summary>
    /// Symbol data object: takes the named addresses.
    /// </summary>
    public interface ISymbol
    {
        /// <summary>
        /// Adds a symbol; address and size are decimal text.
        /// </summary>
        void Add(string name, string address, string size, Container flags);
    }

    /// <summary>
    /// The symbol flags that a flags container may hold.
    /// </summary>
    public class Flags
    {
    }
}

namespace torneTec.EIF.Dataobject.Definitions.Parameter
{
    /// <summary>
    /// Parameter data object: takes named values.
    /// </summary>
    public interface IParameter
    {
        /// <summary>
        /// Sets the parameter <paramref name="name"/> of the handle.
        /// </summary>
        void SetParam<T>(Container handle, string name, T value, Container flags);
    }
}
