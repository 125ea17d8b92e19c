/*
 * Holds one event payload, either a byte buffer with a length or a text message. Every constructor
 * path sets Interaction to None.
 */
using System;
using Belvevik.Guardian.Contracts.Enums;

namespace Belvevik.Guardian.Contracts.Args
{
    public class GuardianEventArgs : EventArgs
    {
        /// <summary>
        /// Chains through the message constructor, so Message is empty, Data is a zero-length array
        /// and Len is 0.
        /// </summary>
        public GuardianEventArgs() : this(string.Empty)
        {
        }

        internal GuardianEventArgs(byte[] data, int len)
        {
            Data = data;
            Len = len;
            Interaction = TypeInteraction.None;
        }

        internal GuardianEventArgs(string message) : this(new byte[0], 0)
        {
            Message = message;
        }

        public byte[] Data { get; set; }

        public int Len { get; set; }

        public string Message { get; set; }

        public TypeInteraction Interaction { get; set; }
    }
}
