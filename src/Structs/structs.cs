/*
 * message pairs a color with a text fragment, the unit the rich-text log helpers append.
 * MemoryStatus is a plain set of memory counters with no behavior.
 */
using System.Drawing;

namespace Ixviren.Structs
{
    public struct message
    {
        public message(Color c, string txt)
        {
            this.c = c;
            this.txt = txt;
        }

        public Color c;
        public string txt;
    }

    public struct MemoryStatus
    {
        public uint Length;
        public uint MemoryLoad;
        public ulong TotalPhysical;
        public ulong AvailablePhysical;
        public ulong TotalPageFile;
        public ulong AvailablePageFile;
        public ulong TotalVirtual;
        public ulong AvailableVirtual;
    }
}
