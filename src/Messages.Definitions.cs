namespace torneTec.EIF.Messages.Definitions.Interfaces
{
    /// <summary>
    /// Takes the progress messages of a task.
    /// </summary>
    public interface IFMessagesProgress
    {
        /// <summary>
        /// Takes a handle for the task <paramref name="name"/>.
        /// </summary>
        int GetProgressHandle(string name, int parentHandle);

        /// <summary>
        /// Adds a message to the task of <paramref name="handle"/>.
        /// </summary>
        void AddMessage(int handle, int level, string id, string text);

        /// <summary>
        /// Releases the handle of a finished task.
        /// </summary>
        void ReleaseProgressHandle(int handle);
    }
}

namespace torneTec.EIF.Messages.Definitions
{
    using System;
    using System.Collections.Generic;
    using torneTec.EIF.Messages.Definitions.Interfaces;

    /// <summary>
    /// The progress used where the handle holds none: writes each message to the console.
    /// </summary>
    public class IFMessagesProgressDefault : IFMessagesProgress
    {
        private readonly Dictionary<int, string> tasks = new Dictionary<int, string>();
        private int lastHandle = 0;

        /// <inheritdoc/>
        public int GetProgressHandle(string name, int parentHandle)
        {
            this.tasks[++this.lastHandle] = name;
            return this.lastHandle;
        }

        /// <inheritdoc/>
        public void AddMessage(int handle, int level, string id, string text)
        {
            string name = null;
            this.tasks.TryGetValue(handle, out name);
            Console.WriteLine(name + ": " + text);
        }

        /// <inheritdoc/>
        public void ReleaseProgressHandle(int handle)
        {
            this.tasks.Remove(handle);
        }
    }
}
