/*
 * Exception for a failed Btrieve status; it keeps the status in Status and uses GetEnumDescription
 * of it as the message.
 */
using System;
using Telvorix.Core.Data.BtrieveClient.Extensions;
using Telvorix.Core.Data.BtrieveClient.Metadata.Enums;

namespace Telvorix.Core.Data.BtrieveClient
{
    public class BtrException : Exception
    {
        public BtrException(BtrStatus status) : base(status.GetEnumDescription()) => Status = status;

        public BtrStatus Status { get; }
    }
}
