/*
 * Declares five managed signatures for the one native BTRCALL entry point exported by wbtrv32.dll.
 * The overloads differ only in how the data buffer, its length and the key buffer are marshalled,
 * so the argument types a caller passes decide which one runs. Every overload takes an operation
 * code, a position block, a data buffer with a length passed by reference so the native call can
 * write back a value, a key buffer with its length, and a key number, and returns the result as
 * BtrStatus.
 */
using System.Runtime.InteropServices;
using Telvorix.Core.Data.BtrieveClient.Metadata;
using Telvorix.Core.Data.BtrieveClient.Metadata.Enums;

namespace Telvorix.Core.Data.BtrieveClient
{
    internal static class BtrInteropServices
    {
        #region Extender 6.15

        #region Get

        /// <summary>
        /// Read overload: the record buffer is marshalled as a BtrRecordBuffer struct by reference,
        /// and the key buffer is a char array sent with ANSI character conversion.
        /// </summary>
        [DllImport("wbtrv32.dll", EntryPoint = "BTRCALL", CharSet = CharSet.Ansi)]
        internal static extern BtrStatus BTRCALL(short operation,
                                                 [MarshalAs(UnmanagedType.LPArray, SizeConst = 128)] byte[] positionBlock,
                                                 [MarshalAs(UnmanagedType.Struct)] ref BtrRecordBuffer dataBuffer, ref int dataBufferLength,
                                                 [MarshalAs(UnmanagedType.LPArray, SizeConst = 255)] char[] keyBuffer,
                                                 short keyBufferLength,
                                                 short keyNumber);

        #endregion

        #region Write

        /// <summary>
        /// Raw byte arrays for the data and key buffers, with a 16-bit length.
        /// </summary>
        [DllImport("wbtrv32.dll", EntryPoint = "BTRCALL", CharSet = CharSet.Unicode)]
        internal static extern BtrStatus BTRCALL(short operation,
                                                 byte[] positionBlock, byte[] dataBuffer, ref ushort dataBufferLength,
                                                  byte[] keyBuffer, short keyBufferLength, short keyNumber);

        /// <summary>
        /// Same layout as the overload above, but with a 32-bit length for larger data buffers.
        /// </summary>
        [DllImport("wbtrv32.dll", EntryPoint = "BTRCALL", CharSet = CharSet.Unicode)]
        internal static extern BtrStatus BTRCALL(short operation,
                                                 byte[] positionBlock, byte[] dataBuffer, ref uint dataBufferLength,
                                                  byte[] keyBuffer, short keyBufferLength, short keyNumber);

        #endregion

        #region Update

        /// <summary>
        /// The data buffer is an unmanaged pointer that the caller allocates and keeps valid for
        /// the call.
        /// </summary>
        [DllImport("wbtrv32.dll", EntryPoint = "BTRCALL", CharSet = CharSet.Unicode)]
        internal static extern BtrStatus BTRCALL(short operation, byte[] positionBlock, System.IntPtr dataBuffer,
                                                 ref ushort dataBufferLength, byte[] keyBuffer, short keyBufferLength, short keyNumber);

        #endregion

        #region Remove

        /// <summary>
        /// Both the data buffer and the key buffer are passed as unmanaged pointers.
        /// </summary>
        [DllImport("wbtrv32.dll", EntryPoint = "BTRCALL", CharSet = CharSet.Unicode)]
        internal static extern BtrStatus BTRCALL(short operation, byte[] positionBlock, System.IntPtr dataBuffer,
                                                 ref ushort dataBufferLength, System.IntPtr keyBuffer, short keyBufferLength, short keyNumber);

        #endregion

        #endregion        
    }
}
