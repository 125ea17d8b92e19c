/*
 * Fixed native layout with Pack = 1, so no padding goes between fields.
 */
using System.Runtime.InteropServices;

namespace Telvorix.Core.Data.BtrieveClient.Metadata
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct BtrRecordBuffer
    {
        /// <summary>
        /// ByValTStr inlines each string as a fixed 4000-character array and cuts longer values to
        /// fit. With the default ANSI character set that is 4000 bytes each, which puts DocType at
        /// offset 8000.
        /// </summary>
        const int ByValTStrSize = 4000;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ByValTStrSize)]
        public string DocDescPlural;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ByValTStrSize)]
        public string DocDescSingle;

        public short DocType;
    }
}
