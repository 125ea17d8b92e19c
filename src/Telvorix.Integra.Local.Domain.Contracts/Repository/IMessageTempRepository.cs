/*
 * Temporary message store addressed by Guid token. Entries are created for results or batch ids,
 * listed by age or by previous session, then read, updated and deleted.
 */
using System;
using System.Collections.Generic;
using Telvorix.Integra.Local.Domain.Contracts.Model;

namespace Telvorix.Integra.Local.Domain.Contracts.Repository
{
    public interface IMessageTempRepository
    {
        Guid CreateForResult(MessageTempResultModel model);
        Guid CreateForBatchIds(MessageTempBatchModel model);
        IEnumerable<Guid> GetIdsWithAge(TimeSpan age);
        IEnumerable<Guid> GetIdsPreviousSession();
        MessageTempBaseModel GetContent(Guid token);
        void Delete(Guid token);
        void Update(MessageTempBaseModel model);
    }
}
