/*
 * Tests the static dictionary of reference-counted disposable items and its helpers. The tests
 * check that lookups of one key share one wrapper, that Release returns the remaining count and
 * disposes the item once at zero, and that unique items stay out of the dictionary. They also
 * cover a release racing a revival, a miss without a constructor, and the helper that releases
 * every item added to its list even when the action throws.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Xunit;

namespace NationalInstruments.Skyline.FileFetcherUtilities.Tests
{
    public class RefCountedTests
    {
        /// <summary>
        /// Counts its disposals, so tests can check that disposal happens exactly once rather than
        /// only that it happened.
        /// </summary>
        private sealed class Item : IDisposable, IHasKey
        {
            public Item(string key)
            {
                Key = key;
            }

            public string Key { get; }

            public int DisposeCount { get; private set; }

            public void Dispose()
            {
                DisposeCount++;
            }
        }

        /// <summary>
        /// The dictionary is static and shared by the whole run, so each test uses its own keys to
        /// avoid seeing another test's entries.
        /// </summary>
        private static IRefCountedDisposable<Item> Get(string key, bool unique = false)
        {
            return DictionaryOfRefCountedDisposableItems<Item>.GetOrCreateItem(key, unique, () => new Item(key));
        }

        [Fact]
        public void LookupsShareOneItemThatIsDisposedOnceAtItsLastRelease()
        {
            var first = Get("shared");
            var second = Get("shared");
            Assert.Same(first, second);

            // Release returns the remaining count; at 1 the item is not yet disposed.
            Assert.Equal(1, first.Release());
            Assert.Equal(0, first.Item.DisposeCount);
            Assert.Equal(0, second.Release());
            Assert.Equal(1, first.Item.DisposeCount);

            // Once the last release removed the entry, the same key builds a new wrapper.
            var next = Get("shared");
            Assert.NotSame(first, next);
            next.Release();
        }

        [Fact]
        public void UniqueItemIsNeverLookedUpAndItsReleaseLeavesTheSharedItem()
        {
            var shared = Get("unique");
            // A unique request bypasses the lookup and gets its own wrapper, even though "unique"
            // is already shared.
            var unique = Get("unique", true);
            Assert.NotSame(shared, unique);

            unique.Release();
            Assert.Equal(1, unique.Item.DisposeCount);
            // Releasing the unique wrapper disposed only its own item, and the shared entry is
            // still found.
            var again = Get("unique");
            Assert.Same(shared, again);
            again.Release();
            shared.Release();
        }

        [Fact]
        public void ItemRevivedAndReleasedWhileTheLastReleaseWaitsForTheLockIsDisposedOnce()
        {
            var shared = Get("revived");
            Thread releaser = null;
            // The constructor runs under the dictionary's lock, so the releaser drops the count to
            // zero and then waits for the lock while this thread revives and releases the item.
            DictionaryOfRefCountedDisposableItems<Item>.GetOrCreateItem("holder", true, () =>
            {
                releaser = new Thread(() => shared.Release());
                releaser.Start();
                // Spins until the releaser thread is blocked, which means it is waiting for the
                // lock this thread holds.
                while ((releaser.ThreadState & ThreadState.WaitSleepJoin) == 0)
                {
                    Thread.Sleep(1);
                }
                // The null constructor means this must find the existing entry; it takes and then
                // drops a reference while the releaser is still blocked.
                DictionaryOfRefCountedDisposableItems<Item>.GetOrCreateItem("revived", false, null).Release();
                return new Item("holder");
            }).Release();
            releaser.Join();

            // The pending release and the revival together must dispose the item exactly once.
            Assert.Equal(1, shared.Item.DisposeCount);
        }

        [Fact]
        public void MissWithNoConstructorIsNull()
        {
            Assert.Null(DictionaryOfRefCountedDisposableItems<Item>.GetOrCreateItem("missing", false, null));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ManageRefCountedFilesReleasesEachAddedItem(bool actionThrows)
        {
            var items = new List<Item>();
            // Each item is added to the list that ManageRefCountedFiles passes in, so that it can
            // release them after the action.
            Action run = () => RefCountedUtilities.ManageRefCountedFiles(list =>
            {
                items.Add(RefCountedUtilities.CreateAndAddRefCountedDisposableItemToList(list, () => Get("managed-a")).Item);
                items.Add(RefCountedUtilities.CreateAndAddRefCountedDisposableItemToList(list, () => Get("managed-b")).Item);
                if (actionThrows)
                {
                    throw new InvalidOperationException();
                }
            });

            if (actionThrows)
            {
                Assert.Throws<InvalidOperationException>(run);
            }
            else
            {
                run();
            }
            // Whether the action returned or threw, both items were released to zero and disposed
            // once.
            Assert.All(items, item => Assert.Equal(1, item.DisposeCount));
        }
    }
}
