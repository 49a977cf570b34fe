namespace NationalInstruments.Skyline.FileFetcherUtilities
{
    /// <summary>
    /// Windows COM IUnknown interface
    /// </summary>
    public interface IUnknown
    {
        /// <summary>
        /// Increments the ref count
        /// </summary>
        /// <returns>updated ref count</returns>
        long AddRef();

        /// <summary>
        /// Decrement the ref count
        /// </summary>
        /// <returns>updated ref count !!</returns>
        long Release();
    }
}
