/*
 * One message to send: an optional protocol id, offer, grouper, system, free-form properties and
 * the raw payload bytes.
 */
using System;

namespace Telvorix.Integra.Local.Application.Contracts.ViewModel
{
    public class MessageAddForSendingVM
    {
        public Guid? Protocol { get; set; }
        public Guid Offer { get; set; }
        public string Grouper { get; set; }
        public Guid System { get; set; }
        public object Properties { get; set; }
        public byte[] Data { get; set; }
    }
}
