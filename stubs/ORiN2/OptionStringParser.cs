// Stand-in for the ORiN2 SDK (DENSO), which no registry serves: the parser of CAO option strings.
using System;
using System.Collections.Generic;

namespace ORiN2.CAO.Provider.Utility
{
    /// <summary>
    /// Parses a CAO option string: Key=Value pairs separated by commas, keys matched case-insensitively.
    /// </summary>
    public class OptionStringParser
    {
        private readonly Dictionary<string, string> options = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public OptionStringParser(string option)
        {
            foreach (string item in (option ?? string.Empty).Split(','))
            {
                int equal = item.IndexOf('=');
                string key = (equal < 0 ? item : item.Substring(0, equal)).Trim();
                if (key.Length > 0)
                {
                    this.options[key] = equal < 0 ? string.Empty : item.Substring(equal + 1).Trim();
                }
            }
        }

        /// <summary>
        /// The value of the key; an empty string for a key that isn't there.
        /// </summary>
        public string this[string key]
        {
            get { return this.GetOption(key); }
        }

        public bool ContainsKey(string key)
        {
            return this.options.ContainsKey(key);
        }

        /// <summary>
        /// The value of the key; an empty string for a key that isn't there.
        /// </summary>
        public string GetOption(string key)
        {
            string value;
            return this.options.TryGetValue(key, out value) ? value : string.Empty;
        }
    }
}
