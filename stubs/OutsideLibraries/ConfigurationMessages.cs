// Stand-in for the outside message library's configuration messages, which no registry serves.
using System.Collections.Generic;

namespace NationalInstruments.Skyline.SkylineMessageLibrary.ConfigurationMessages
{
    /// <summary>
    /// A configuration section: its name and its key/values.
    /// </summary>
    public class SectionKeyValues
    {
        /// <summary>
        /// Constructor for SectionKeyValues.
        /// </summary>
        /// <param name="section">Name of the section</param>
        /// <param name="keyValues">Key/values of the section</param>
        public SectionKeyValues(string section, Dictionary<string, string> keyValues)
        {
            Section = section;
            KeyValues = keyValues;
        }

        /// <summary>
        /// Name of the section.
        /// </summary>
        public string Section { get; }

        /// <summary>
        /// Key/values of the section.
        /// </summary>
        public Dictionary<string, string> KeyValues { get; }
    }
}
