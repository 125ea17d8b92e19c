/*
 * Wraps one btrieve file behind a 128-byte position block, which is passed to every BTRCALL. Open
 * must succeed before the other operations. SizeBuffer runs Stat once and caches the record
 * length, page size, key count and record count. That cached record length sizes both plain
 * command buffers and positioning reads. Commands share the same position block, so they read from
 * wherever GetStat last positioned the file. Any nonzero status from Check throws BtrException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Telvorix.Core.Data.BtrieveClient.Config;
using Telvorix.Core.Data.BtrieveClient.Contratcts;
using Telvorix.Core.Data.BtrieveClient.Contratcts.Enums;
using Telvorix.Core.Data.BtrieveClient.Metadata;
using Telvorix.Core.Data.BtrieveClient.Metadata.Enums;
using Telvorix.Core.Data.BtrieveClient.Metadata.Mapping;

namespace Telvorix.Core.Data.BtrieveClient.Data
{
    /// <summary>
    /// Um arquivo btrieve aberto: o position block e as operações de abertura, stat, criação e posicionamento.
    /// </summary>
    internal class BtrConnection : IBtrConnection
    {
        /// <summary>
        /// The Stat reply holds a 16-byte file spec plus 16 bytes for each of up to 119 key
        /// segments, giving 16 + 119 × 16 = 1920 bytes.
        /// </summary>
        private const int FileSpecLength = 16, KeySpecLength = 16, MaxKeySegments = 119;
        private readonly string _fullPath;
        private readonly BtrFile _file;
        /// <summary>
        /// Btrieve keeps the file's cursor in this block. Connection() hands out this same array,
        /// so every command moves the same cursor.
        /// </summary>
        private readonly byte[] _position = new byte[128];
        private BtrStatFile _stat;

        public BtrConnection(string fullPath, BtrFile file)
        {
            _fullPath = fullPath;
            _file = file;
        }

        public BtrConnectionState State { get; private set; }

        public byte[] Connection() => _position;

        public void Open() => Open(OpeningMode.Normal);

        public void Open(OpeningMode mode)
        {
            State = BtrConnectionState.Connecting;
            // Only protected files send their owner name. Other files send Bytes("", 0), which is
            // a single zero byte.
            var owner = Bytes(_file != null && _file.IsProtected ? _file.Owner : string.Empty, 0);
            var length = (ushort)owner.Length;
            // The path is zero-padded to KeyBufferLen, or to one byte past its encoded length when
            // the path is longer.
            var path = Bytes(_fullPath, BtrConstants.KeyBufferLen);
            var status = BtrInteropServices.BTRCALL((short)Function.Open, _position, owner, ref length, path, (short)path.Length, (short)mode);
            // State is set before Check, so a failed open leaves the connection Closed and then
            // throws.
            State = status == BtrStatus.None ? BtrConnectionState.Open : BtrConnectionState.Closed;
            Check(status);
        }

        public void Close()
        {
            // Closing a connection that is not open does nothing.
            if (State != BtrConnectionState.Open)
                return;

            ushort length = 0;
            // State becomes Closed before the call, so even a close that throws leaves the
            // connection Closed.
            State = BtrConnectionState.Closed;
            Check(BtrInteropServices.BTRCALL((short)Function.Close, _position, new byte[0], ref length, new byte[BtrConstants.KeyBufferLen], 0, 0));
        }

        public BtrStatFile SizeBuffer()
        {
            // The cached Stat is reused, so NumberRecords stays at the value first read and
            // ignores later inserts.
            if (_stat != null)
                return _stat;

            var data = new byte[FileSpecLength + MaxKeySegments * KeySpecLength];
            var length = (ushort)data.Length;
            Check(BtrInteropServices.BTRCALL((short)Function.Stat, _position, data, ref length, new byte[BtrConstants.KeyBufferLen], BtrConstants.KeyBufferLen, 0));

            // The spec starts with a 16-bit record length at offset 0, a 16-bit page size at 2, a
            // 16-bit key count at 4 and a 32-bit record count at 6.
            return _stat = new BtrStatFile
            {
                RecLen = BitConverter.ToUInt16(data, 0),
                PageSize = BitConverter.ToUInt16(data, 2),
                NumberKeys = BitConverter.ToUInt16(data, 4),
                NumberRecords = BitConverter.ToUInt32(data, 6)
            };
        }

        /// <summary>
        /// Returns the raw status instead of throwing, so the caller decides what a not-found or
        /// end result means.
        /// </summary>
        public BtrStatus GetStat(string key, short keyNumber) => Position(key, keyNumber, out _);

        /// <summary>
        /// Posiciona no primeiro registro com chave maior ou igual (ou no primeiro, sem chave) e devolve o
        /// key buffer, de onde a leitura estendida continua.
        /// </summary>
        public string GetStat(short keyNumber, string key)
        {
            Position(key, keyNumber, out var keyBuffer);
            // The key buffer may have been overwritten by the positioning call; its trailing zero
            // padding is removed.
            return Encoding.Default.GetString(keyBuffer).TrimEnd('\0');
        }

        public void SetOwner(string owner)
        {
            var data = Bytes(owner, 0);
            var length = (ushort)data.Length;
            // The owner goes in both the data buffer and the key buffer; the key buffer is padded
            // to KeyBufferLen.
            Check(BtrInteropServices.BTRCALL((short)Function.SetOwner, _position, data, ref length, Bytes(owner, BtrConstants.KeyBufferLen), BtrConstants.KeyBufferLen, 0));
        }

        public IBtrCommand CreateCommand(string key, short keyNumber, int top)
        {
            // The buffer is the record length, so the first command on a connection triggers the
            // Stat call.
            return Command(key, keyNumber, top).SetBufferSize((uint)SizeBuffer().RecLen);
        }

        public IBtrCommand CreateCommand(string key, short keyNumber, int top, BtrCommandType commandType, Func<int, BtrDataBuffer> dataBuffer)
        {
            if (commandType != BtrCommandType.GetExtended)
                return CreateCommand(key, keyNumber, top);

            // The extended-read descriptor is built for top records, or for BtrConstants.MaxSize
            // when top is 0. Its own Length, not the record length, sizes the reply buffer.
            var buffer = dataBuffer(top > 0 ? top : BtrConstants.MaxSize);
            return Command(key, keyNumber, top).SetBufferSize(buffer.Length).SetDataBuffer(buffer.Data);
        }

        public void CreateBtrFile(FileInfo fileInfo, short registerSize, short pageSize, byte numberOfKeys, IEnumerable<KeySpecType> indexes)
        {
            var spec = new MemoryStream();
            var writer = new BinaryWriter(spec);
            // Record length, page size and key count are each written as 16 bits, then 10 zero
            // bytes complete the 16-byte file spec: 2 + 2 + 2 + 10 = 16.
            writer.Write((ushort)registerSize);
            writer.Write((ushort)pageSize);
            writer.Write((ushort)numberOfKeys);
            writer.Write(new byte[10]);
            // Each key spec is written with zero filler bytes after KeyFlags and after NullValue.
            foreach (var key in indexes)
            {
                writer.Write(key.KeyPosition);
                writer.Write(key.KeyLength);
                writer.Write(key.KeyFlags);
                writer.Write(new byte[4]);
                writer.Write(key.ExtendKeyType);
                writer.Write(key.NullValue);
                writer.Write(new byte[2]);
                writer.Write(key.AssignedKeyNumber);
                writer.Write(key.ACSNumber);
            }

            var data = spec.ToArray();
            var length = (ushort)data.Length;
            Check(BtrInteropServices.BTRCALL((short)Function.Create, _position, data, ref length, Bytes(fileInfo.FullName, BtrConstants.KeyBufferLen), BtrConstants.KeyBufferLen, -1));
        }

        private IBtrCommand Command(string key, short keyNumber, int top)
        {
            // top 0 é "todos": o leitor estendido repete o Get Next Extended enquanto total < top
            return BtrCommand.Create()
                .SetKey(key ?? string.Empty)
                .SetKeyNumber(keyNumber)
                .SetTop(top > 0 ? top : int.MaxValue)
                .SetPosition(_position)
                .SetGetStat(GetStat);
        }

        /// <summary>
        /// A null key becomes empty. A key that is blank after Trim, such as "   ", uses GetFirst;
        /// any other key uses GetGreaterOrEqual. A negative key number is sent as 0.
        /// </summary>
        private BtrStatus Position(string key, short keyNumber, out byte[] keyBuffer)
        {
            key = key ?? string.Empty;
            // The buffer is at least KeyBufferLen bytes. Bytes also adds one byte past the encoded
            // key, so a long key still ends in a zero.
            keyBuffer = Bytes(key, Math.Max(BtrConstants.KeyBufferLen, key.Length));
            // Receives the record found at the new position, sized from the cached record length.
            var data = new byte[SizeBuffer().RecLen];
            var length = (ushort)data.Length;
            var operation = key.Trim().Length == 0 ? Function.GetFirst : Function.GetGreaterOrEqual;

            return BtrInteropServices.BTRCALL((short)operation, _position, data, ref length, keyBuffer, (short)keyBuffer.Length, (short)(keyNumber >= 0 ? keyNumber : 0));
        }

        private static byte[] Bytes(string value, int size)
        {
            var bytes = Encoding.Default.GetBytes(value ?? string.Empty);
            // The buffer always keeps at least one trailing zero. For example, "ABC" with size 2
            // gives 4 bytes, and "ABC" with size 10 gives 10 bytes with zeros after the text.
            var buffer = new byte[Math.Max(size, bytes.Length + 1)];
            bytes.CopyTo(buffer, 0);
            return buffer;
        }

        private static void Check(BtrStatus status)
        {
            if (status != BtrStatus.None)
                throw new BtrException(status);
        }
    }
}
