/*
 * Round-trips text through GZipCompression, both as bytes and as Base64. Checks how ObjectPool
 * hands out, takes back, reuses and cleans instances, and that its count holds under concurrent
 * use from four threads.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using Telvorix.Core.Data.Compression;
using Telvorix.Core.Data.Compression.Contracts;
using Telvorix.Integra.Local.Infra.Pool;
using Xunit;

namespace Telvorix.Core.Tests
{
    public class CompressionAndPoolTests
    {
        [Fact]
        public void GZipRoundTripsTextAndBytes()
        {
            IGZipCompression gzip = new GZipCompression();
            // Two hundred repeats of one phrase compress well, so the packed size must fall below
            // a tenth of the text length.
            var text = string.Concat(Enumerable.Repeat("Declaração de ajuste anual; ", 200));

            var packed = gzip.Compress(Encoding.UTF8.GetBytes(text), true);

            Assert.True(packed.Length < text.Length / 10);
            Assert.Equal(text, Encoding.UTF8.GetString(gzip.Decompress(packed)));
            Assert.Equal(text, gzip.DecompressToString(gzip.CompressToBase64(text)));
        }

        /// <summary>
        /// Records its own disposal so the test can see which instances Clean disposed.
        /// </summary>
        private sealed class Instance : IDisposable
        {
            public bool Disposed { get; private set; }

            public void Dispose() => Disposed = true;
        }

        [Fact]
        public void PoolHandsOutTakesBackAndCleansInstances()
        {
            var created = 0;
            // The factory counts creations, so reuse shows up as a lower count.
            var pool = new ObjectPool<Instance>(() => { created++; return new Instance(); });

            var first = pool.GetObject();
            var second = pool.GetObject();
            Assert.True(pool.IsInUse);
            pool.PutObject(first);
            // A returned instance is handed out again instead of a new one being built.
            Assert.Same(first, pool.GetObject());
            pool.PutObject(first);
            pool.PutObject(second);

            // Three gets created only two instances. With both back in the pool, nothing is in use
            // and Count is 2.
            Assert.Equal(2, created);
            Assert.False(pool.IsInUse);
            Assert.Equal(2, pool.Count);

            // Only the instance matching the predicate is disposed and dropped from the pool.
            pool.Clean(i => i == first);

            Assert.True(first.Disposed);
            Assert.False(second.Disposed);
            Assert.Equal(new[] { second }, pool.ToArray());
        }

        [Fact]
        public void PoolCountsHoldWhenThreadsGetAndPutAtOnce()
        {
            var pool = new ObjectPool<Instance>(() => new Instance());

            // Four threads each make 100000 get-then-put pairs. After all join, Count must agree
            // with the instances the pool enumerates.
            var threads = Enumerable.Range(0, 4).Select(_ => new Thread(() => { for (var i = 0; i < 100000; i++) pool.PutObject(pool.GetObject()); })).ToList();
            threads.ForEach(t => t.Start());
            threads.ForEach(t => t.Join());

            Assert.Equal(pool.ToArray().Count(), pool.Count);
        }
    }
}
