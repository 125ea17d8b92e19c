/*
 * Command that carries a payload entity. The constructor rejects a null entity with
 * ArgumentNullException, so Entity is always set on a built instance.
 */
using System;

namespace Telvorix.Core.Domain.Messages
{
    public abstract class Command<TEntity> : Command
    {
        protected Command(TEntity entity)
        {
            if (entity == null)
                throw new ArgumentNullException(nameof(entity));

            Entity = entity;
        }

        public TEntity Entity { get; }
    }
}
