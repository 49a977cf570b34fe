using System;

namespace NationalInstruments.Skyline.FileFetcherUtilities
{
    /// <summary>
    /// Interface to a disposable object. When its ref count reaches 0 it is automatically disposed.
    /// </summary>
    /// <typeparam name="T">Type of object that is reference counted. Opaque externally unless default constructor is used</typeparam>
    public interface IRefCountedDisposable<T> : IUnknown
    {
        /// <summary>
        /// Accessor to contained object
        /// </summary>
        T Item { get; }
    }
}
