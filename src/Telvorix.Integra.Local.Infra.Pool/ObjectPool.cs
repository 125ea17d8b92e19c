/*
 * Keeps a pool of reusable objects, building new ones with the supplied factory when none are
 * idle, and counts how many are handed out. GetObject takes or builds an object and raises the
 * in-use count; PutObject returns it and lowers the count; NotifyObjectDiscarded lowers it without
 * returning anything. Clean disposes idle objects matching a predicate and rebuilds the bag with
 * the rest, while GetObject and PutObject wait on the cleaning flag and the shared lock. Dispose
 * disposes the idle objects that implement IDisposable.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace Telvorix.Integra.Local.Infra.Pool
{
    public class ObjectPool<T> : IDisposable
    {
        private readonly object _objectsLock = new object();
        private readonly Func<T> _objectGenerator;

        private ConcurrentBag<T> _objects;
        private bool _cleaning;
        private int _inUseCount;
        private bool _disposedValue;

        public ObjectPool(Func<T> objectGenerator)
        {
            _objects = new ConcurrentBag<T>();
            _objectGenerator = objectGenerator ?? throw new ArgumentNullException("objectGenerator");
        }

        /// <summary>
        /// Sums idle and handed-out objects, so 3 idle plus 2 handed out gives 5.
        /// </summary>
        public int Count => _objects.Count + _inUseCount;

        public bool IsEmpty => _objects.IsEmpty;

        public bool IsInUse => _inUseCount > 0;

        public T GetObject()
        {
            // While Clean runs, each pass tries to take the empty lock, which blocks until Clean
            // releases it, and the loop ends once Clean resets the flag.
            while (_cleaning)
            {
                lock (_objectsLock)
                {
                }
            }
            T result;
            bool taken;
            lock (_objectsLock)
            {
                taken = _objects.TryTake(out result);
            }
            // The factory runs outside the lock when the bag is empty, and the in-use count rises
            // in both cases.
            var obj = taken ? result : _objectGenerator();
            Interlocked.Increment(ref _inUseCount);
            return obj;
        }

        public void PutObject(T item)
        {
            while (_cleaning)
            {
                lock (_objectsLock)
                {
                }
            }

            lock (_objectsLock)
            {
                _objects.Add(item);
            }
            // Pairs with the increment in GetObject.
            Interlocked.Decrement(ref _inUseCount);
        }

        public IEnumerable<T> ToArray()
        {
            return _objects.ToArray();
        }

        /// <summary>
        /// For an object that was handed out and will not come back: the in-use count drops without
        /// adding to the bag, so Count falls by one.
        /// </summary>
        public void NotifyObjectDiscarded()
        {
            Interlocked.Decrement(ref _inUseCount);
        }

        public void Clean(Func<T, bool> predicate)
        {
            // Set before taking the lock so new GetObject and PutObject calls start waiting in
            // their loops.
            _cleaning = true;
            lock (_objectsLock)
            {
                if (_cleaning)
                {
                    var remainingObjects = new List<T>();
                    var objectsToRemove = new List<T>();

                    foreach (var item in _objects.ToArray())
                    {
                        if (predicate(item))
                        {
                            objectsToRemove.Add(item);
                        }
                        else
                        {
                            remainingObjects.Add(item);
                        }
                    }

                    // With idle A, B and C where the predicate matches only B, B is disposed and
                    // the new bag holds A and C.
                    _objects = new ConcurrentBag<T>();

                    foreach (var item in objectsToRemove)
                    {
                        if (item is IDisposable d)
                        {
                            d.Dispose();
                        }
                    }

                    foreach (var item in remainingObjects)
                    {
                        _objects.Add(item);
                    }

                    _cleaning = false;
                }
            }
        }

        #region Dispose/Finalizer

        public void Dispose()
        {
            // Não altere este código. Coloque o código de limpeza no método 'Dispose(bool disposing)'
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Libera os recursos usados por esta instância.
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // Makes repeated Dispose calls do nothing.
            if (!_disposedValue)
            {
                if (disposing)
                {
                    DisposeObjects();
                }

                _disposedValue = true;
            }
        }

        private void DisposeObjects()
        {
            // Only idle objects in the bag are disposed; objects currently handed out are left
            // alone.
            foreach (var item in _objects.ToArray())
            {
                if (item is IDisposable d)
                {
                    d.Dispose();
                }
            }
        }
        #endregion
    }
}
