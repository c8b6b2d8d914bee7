/*
 * A process-wide ConcurrentQueue holds LogItem entries that pair a port number with text, and any
 * thread may enqueue or dequeue them.
 */
using System.Collections.Concurrent;

namespace ARM
{
    public static class LogQueue
    {
        public static readonly ConcurrentQueue<LogItem> Queue = new ConcurrentQueue<LogItem>();
    }

    public class LogItem
    {
        public int Port;
        public string Text;
    }
}
