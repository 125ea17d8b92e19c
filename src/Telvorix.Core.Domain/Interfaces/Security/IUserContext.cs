/*
 * Declares a user context whose login, Guid and NumeroCol values are all settable.
 */
using System;

namespace Telvorix.Core.Domain.Interfaces.Security
{
    public interface IUserContext
    {
        #region Properties

        string Login { get; set; }
        Guid ProempUid { get; set; }
        string NumeroCol { get; set; }

        #endregion
    }
}
