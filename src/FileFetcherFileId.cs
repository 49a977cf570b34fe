namespace NationalInstruments.Skyline.FileFetcherUtilities
{
    /// <summary>
    /// Identifier of a file together with the api key used to fetch it
    /// </summary>
    public class FileFetcherFileId
    {
        /// <summary>
        /// Create an object
        /// </summary>
        /// <param name="fileId"></param>
        /// <param name="apiKey"></param>
        /// <returns></returns>
        public static FileFetcherFileId Create(string fileId, string apiKey)
        {
            // The setters are private, so this factory is the only way to build one; neither value
            // is checked for null.
            return new FileFetcherFileId{ApiKey = apiKey, FileId = fileId};
        }

        /// <summary>
        /// File identifier.
        /// </summary>
        public string FileId { get; private set; }

        /// <summary>
        /// Api key.
        /// </summary>
        public string ApiKey { get; private set; }
    }
}
