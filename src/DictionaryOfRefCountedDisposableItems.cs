using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading;

namespace NationalInstruments.Skyline.FileFetcherUtilities
{
    /// <summary>
    /// Maintains a dictionary of ref counted connections. Supports opening a unique connection.
    /// </summary>
    /// <typeparam name="TContained">Type of object that is ref counted</typeparam>
    public static class DictionaryOfRefCountedDisposableItems<TContained> where TContained: IDisposable, IHasKey
    {
        /// <summary>
        /// One dictionary and one lock exist per closed generic type, so every TContained has its
        /// own shared pool keyed by IHasKey.Key.
        /// </summary>
        static Dictionary<string, IRefCountedDisposable<TContained>> _dictionary = new Dictionary<string, IRefCountedDisposable<TContained>>();
        /// <summary>
        /// Guards both the dictionary and the final zero check in Release, so a lookup can never
        /// AddRef an entry that is being removed.
        /// </summary>
        static object _lockObject = new object();

        // see https://stackoverflow.com/questions/6190247/is-it-safe-to-lock-an-object-that-implements-idisposable
        // This type needs to be a completely separate type that doesn't know anything about what it is protecting.
        // It must gain access to its internal information UNDER the lock.
        private class RefCountedDisposable : IRefCountedDisposable<TContained>
        {
            private TContained _contained;
            /// <summary>
            /// The creator holds the first reference, so a new item needs no AddRef before it is
            /// handed out.
            /// </summary>
            private long _refCount = 1; // start with a refcount of 1 because that's why its created.
            /// <summary>
            /// Set under the lock by the releaser that disposes, so a revived item that drops to
            /// zero again is disposed only once.
            /// </summary>
            private bool _disposed;
            public RefCountedDisposable(TContained contained)
            {
                _contained = contained;
            }

            public long AddRef()
            {
                return Interlocked.Increment(ref _refCount);
            }

            public long Release()
            {
                // Decrement the ref count first so in the typical case you don't have to lock
                long cnt = Interlocked.Decrement(ref _refCount);
                // Only the caller that drops the count to zero goes on to take the lock and
                // possibly dispose.
                if (0 == cnt)
                {
                    // now we need to lock
                    lock (_lockObject)
                    {
                        // Need to read again under a lock. Otherwise someone can come by during the gap
                        // between the decrement and the lock and do an AddRef.
                        cnt = Interlocked.Read(ref _refCount);
                        // A lookup under the lock revived the entry after our decrement, so it
                        // must stay in the dictionary and stay undisposed.
                        if (0 != cnt || _disposed) return cnt; // someone snuck in and added a ref, or already disposed. We're outta here
                        _disposed = true;

                        // Close the dictionary entry under a lock so that people know that it's closed
                        // Only this item's own entry: a unique item with the same key leaves the shared one.
                        if (_dictionary.TryGetValue(_contained.Key, out var entry) && entry == this) _dictionary.Remove(_contained.Key);
                    }

                    // Dispose runs outside the lock so slow cleanup does not block other lookups;
                    // the entry is already gone, so no one new can reach it.
                    _contained.Dispose();
                }

                return cnt;
            }

            /// <inheritdoc />
            public TContained Item
            {
                get
                {
                    return _contained;
                }
            }
        } // end of RefCountedDisposable class

        /// <summary>
        /// Get an existing or create a new item from the dictionary. The ref count is incremented before this function returns
        /// </summary>
        /// <param name="key">Key for items in the dictionary</param>
        /// <param name="openUniqueItem">Controls if the item is stored in the dictionary for future lookups</param>
        /// <param name="constructor">A lambda to create the type</param>
        /// <returns>Item with an incremented ref count</returns>
        [SuppressMessage("Microsoft.Design", "CA1000:DoNotDeclareStaticMembersOnGenericTypes", Justification= "This type is a static, generic. It makes sense to have a static generic public function.")]
        public static IRefCountedDisposable<TContained> GetOrCreateItem(string key, bool openUniqueItem, Func<TContained> constructor)
        {
            // Stays null until construction succeeds, so the catch only releases an item that was
            // actually built.
            IRefCountedDisposable<TContained> refCountedItem = null;
            try
            {
                // maintain a dictionary so we can hand out refs
                lock (_lockObject)
                {
                    // Lookup the item by the key and see if it is there
                    if (!openUniqueItem && _dictionary.TryGetValue(key, out refCountedItem))
                    {
                        // Shared hit: the count goes up under the lock, so a concurrent Release
                        // that reaches zero sees the new reference and backs off.
                        refCountedItem.AddRef();
                        return refCountedItem;
                    }

                    // Failed lookup or unique item request
                    if (constructor != null)
                    {
                        // open the item
                        refCountedItem = new RefCountedDisposable(constructor());
                        // Unique items are never registered, so later lookups with the same key
                        // never return them and their Release does no harm to a shared entry.
                        if (!openUniqueItem)
                        {
                            _dictionary[key] = refCountedItem;
                        }
                        return refCountedItem;
                    }
                    // Nothing is cached or created when the lookup misses and no constructor is
                    // given; callers must handle null.
                    return null;
                }
            }
            catch
            {
                // The 'new' item was not registered with the enclosing refcounted file list. ensure that it is cleaned up
                if (refCountedItem != null)
                {
                    refCountedItem.Release();
                }
                throw;
            }
        }
    }
}
