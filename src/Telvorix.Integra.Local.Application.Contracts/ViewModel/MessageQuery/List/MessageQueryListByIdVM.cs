/*
 * Selects messages by an explicit set of Guid ids.
 */
using System;
using System.Collections.Generic;

namespace Telvorix.Integra.Local.Application.Contracts.ViewModel.MessageQuery.List
{
    public class MessageQueryListByIdVM
    {
        public IEnumerable<Guid> Ids { get; set; }
    }
}
