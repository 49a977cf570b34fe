namespace NationalInstruments.Skyline.FileFetcherUtilities
{
    /// <summary>
    /// Interface for items that have keys. Supports dictionary operations for stored item.
    /// </summary>
    public interface IHasKey
    {
        /// <summary>
        /// Key used for lookup in a dictionary
        /// </summary>
        string Key { get; }
    }
}
