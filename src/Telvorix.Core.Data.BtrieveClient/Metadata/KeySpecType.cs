/*
 * Native layout of one key specification, packed with no padding between fields.
 */
using System;
using System.Runtime.InteropServices;

namespace Telvorix.Core.Data.BtrieveClient.Metadata
{
    /// <summary>
    /// With Pack = 1 the fields marshal to 16 bytes: KeyPosition at 0, KeyLength at 2, KeyFlags at
    /// 4, Reserved1 at 6 to 9, ExtendKeyType at 10, NullValue at 11, Reserved2 at 12 to 13,
    /// AssignedKeyNumber at 14 and ACSNumber at 15.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, Size = SizeConst4)]
    public struct KeySpecType
    {
        const short SizeConst4 = 4;

        const short SizeConst2 = 2;

        public Int16 KeyPosition;

        public Int16 KeyLength;

        /// <summary>
        /// Holds KeyFlags enum bits, whose underlying type is also short. For example, DUPLICATE |
        /// MODIFICABLE gives 0x0003.
        /// </summary>
        public Int16 KeyFlags;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = SizeConst4)] 
        public Byte[] Reserved1;

        public Byte ExtendKeyType;

        public Byte NullValue;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = SizeConst2)] 
        public Byte[] Reserved2;

        public Byte AssignedKeyNumber;

        public Byte ACSNumber;
    }
}
