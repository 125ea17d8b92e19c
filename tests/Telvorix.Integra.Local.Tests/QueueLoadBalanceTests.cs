/*
 * Checks the round-robin order of IntegraQueueLoadBalance. Queues activated by name are handed out
 * in turn by NextQueue as a key and token pair, and a name activated twice appears once.
 * DeactivateQueue, given that token, drops the queue from the round. AllQueuesOn answers the
 * balancer's queries with true.
 */
using System.Linq;
using Telvorix.Core.Domain.Interfaces.Queries;
using Telvorix.Integra.Local.Infra;
using Xunit;

namespace Telvorix.Integra.Local.Tests
{
    public class QueueLoadBalanceTests
    {
        [Fact]
        public void ActiveQueuesAreServedInTurnAndAnEmptyOneLeavesTheRound()
        {
            var balance = new IntegraQueueLoadBalance(new AllQueuesOn());
            Assert.Null(balance.NextQueue());

            balance.ActivateQueues(new[] { "plugin-a", "plugin-b" });
            balance.ActivateQueues(new[] { "plugin-b", "plugin-c" });
            // plugin-b was activated twice but is served once, and the fourth call wraps back to
            // plugin-a.
            var round = Enumerable.Range(0, 4).Select(_ => balance.NextQueue().Value).ToList();
            Assert.Equal(new[] { "plugin-a", "plugin-b", "plugin-c", "plugin-a" }, round.Select(q => q.Key));

            var b = round[1];
            // Deactivating with the token handed out for plugin-b removes it, so the round
            // continues after the last served plugin-a as c, a, c.
            balance.DeactivateQueue(b.Key, b.Value);
            Assert.Equal(new[] { "plugin-c", "plugin-a", "plugin-c" }, Enumerable.Range(0, 3).Select(_ => balance.NextQueue().Value.Key));
        }

        [Fact]
        public void DeactivationWithAnOldTokenKeepsAQueueReactivatedSince()
        {
            var balance = new IntegraQueueLoadBalance(new AllQueuesOn());
            balance.ActivateQueues(new[] { "plugin-a" });
            var taken = balance.NextQueue().Value;

            // Activating plugin-a again after it was taken gives it a new token, so deactivating
            // with the older token leaves the queue in the round.
            balance.ActivateQueues(new[] { "plugin-a" });
            balance.DeactivateQueue(taken.Key, taken.Value);
            var current = balance.NextQueue().Value;
            Assert.Equal("plugin-a", current.Key);

            balance.DeactivateQueue(current.Key, current.Value);
            Assert.Null(balance.NextQueue());
        }
    }

    /// <summary>The adm queue switch, every queue on (the Receiver's tests run the real one against the adm stand-in).</summary>
    internal class AllQueuesOn : IBusQueryHandler
    {
        /// <summary>
        /// Every query, whatever its type, gets true, so the cast succeeds only when TResult is
        /// bool.
        /// </summary>
        public TResult SendQuery<TQuery, TResult>(TQuery query) => (TResult)(object)true;
    }
}
