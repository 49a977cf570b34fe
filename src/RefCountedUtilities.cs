using System;
using System.Collections.Generic;

namespace NationalInstruments.Skyline.FileFetcherUtilities
{
    /// <summary>
    /// Utilities to create and manage files under a list of files
    /// </summary>
    public static class RefCountedUtilities
    {
        /// <summary>
        /// Use a lambda to create refcounted disposable items and add the item to a passed in list. This way each object from the dictionary exists in a single instance
        /// Use RefCountedUtilities.ManageRefCountedFiels to release the objects
        /// </summary>
        /// <typeparam name="T">Type of refcounted disposable</typeparam>
        /// <param name="refCountedFiles">list to add items to</param>
        /// <param name="create">lambda for creating the refcounted disposable item</param>
        /// <returns>disposable item</returns>
        public static IRefCountedDisposable<T> CreateAndAddRefCountedDisposableItemToList<T>(List<IUnknown> refCountedFiles, Func<IRefCountedDisposable<T>> create) where T: IDisposable
        {
            // Open the file first and see if you have the appropriate permissions
            // Track individually to all set refcount at the end. The UI thread should not be blocked by this task.
            IRefCountedDisposable<T> refCountedFile = null;
            try
            {
                // create is expected to hand back an item that already holds a reference; that
                // reference now belongs to the list.
                refCountedFile = create();

                // Track them in my list for refCounting. The items are placed here from the dictionary already incremented. Take the ref. If exceptions occur go into the upper catch
                lock (refCountedFiles)
                {
                    // The list is locked because callers may fill it from several threads.
                    refCountedFiles.Add(refCountedFile);
                }

                // item has been incremented and is recorded in the RefCountedFiles list for release.
                var tmp = refCountedFile;
                // Clearing the local stops the finally from releasing it; the list now owns the
                // reference.
                refCountedFile = null; // Copy the file and don't discard it here
                return tmp;
            }
            finally
            {
                if (refCountedFile != null) // throw any exceptions
                {
                    // Reached only when Add threw, so the reference the list never took is dropped
                    // here.
                    refCountedFile.Release(); // only actually release the object if there was an exception after the file was successfully created
                }
            }
        }

        /// <summary>
        /// Utility for handling reference counted files links
        /// </summary>
        /// <param name="action">An action to do with the refcounted file</param>
        public static void ManageRefCountedFiles(Action<List<IUnknown>> action)
        {
            // Every item the action adds gets exactly one Release here, even when the action
            // throws.
            var refCountedFiles = new List<IUnknown>();
            try
            {
                action(refCountedFiles);
            }
            finally
            {
                // If a Release throws, the items after it are not released.
                foreach (var ref_file in refCountedFiles)
                {
                    // release all the work
                    ref_file.Release();
                }
            }
        }
    }
}
