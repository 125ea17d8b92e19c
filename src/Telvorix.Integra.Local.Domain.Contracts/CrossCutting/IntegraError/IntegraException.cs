/*
 * Exception for Integra errors that carries an IsImpeditive flag along with the message and an
 * optional inner exception. The flag survives binary serialization because GetObjectData writes it
 * and the private serialization constructor reads it back under the same key.
 */
using System;
using System.Runtime.Serialization;

namespace Telvorix.Integra.Local.Domain.Contracts.CrossCutting.IntegraError
{
    [Serializable]
    public class IntegraException : Exception
    {
        public IntegraException()
        {

        }
        public IntegraException(string message) : base(message)
        {

        }
        public IntegraException(string message, Exception innerException) : base(message, innerException)
        {

        }
        public IntegraException(string message, bool isImpeditive) : base(message)
        {
            IsImpeditive = isImpeditive;
        }
        public IntegraException(string message, bool isImpeditive, Exception innerException) : base(message, innerException)
        {
            IsImpeditive = isImpeditive;
        }
        /// <summary>
        /// Reads the flag under the key that GetObjectData writes. If either string is renamed,
        /// deserialization throws because the entry is missing.
        /// </summary>
        private IntegraException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            IsImpeditive = info.GetBoolean("IsImpeditive");
        }

        /// <summary>
        /// False unless a constructor that takes isImpeditive, or the setter, assigns it.
        /// </summary>
        public bool IsImpeditive { get; set; }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);

            if (info == null)
            {
                throw new ArgumentNullException(nameof(info));
            }

            info.AddValue("IsImpeditive", IsImpeditive);
        }
    }
}
