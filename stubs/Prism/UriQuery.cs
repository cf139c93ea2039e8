// Stand-in for Prism 4's Microsoft.Practices.Prism.UriQuery: the query part of a navigation target.
using System;
using System.Collections.Generic;
using System.Text;

namespace Microsoft.Practices.Prism
{
    /// <summary>
    /// Unlike Prism's UriQuery, this stub does not implement IEnumerable of its pairs, so it cannot
    /// be enumerated.
    /// </summary>
    public class UriQuery
    {
        private readonly List<KeyValuePair<string, string>> _Entries = new List<KeyValuePair<string, string>>();

        public UriQuery()
        {
        }

        public UriQuery(string query)
        {
            foreach (string pair in (query ?? string.Empty).TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = pair.Split(new[] { '=' }, 2);
                Add(Uri.UnescapeDataString(parts[0]), parts.Length > 1 ? Uri.UnescapeDataString(parts[1]) : string.Empty);
            }
        }

        public string this[string key]
        {
            get
            {
                foreach (var entry in _Entries)
                {
                    if (string.Equals(entry.Key, key, StringComparison.Ordinal)) return entry.Value;
                }
                return null;
            }
        }

        public void Add(string name, string value)
        {
            _Entries.Add(new KeyValuePair<string, string>(name, value));
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            foreach (var entry in _Entries)
            {
                builder.Append(builder.Length == 0 ? "?" : "&");
                builder.Append(Uri.EscapeDataString(entry.Key)).Append('=').Append(Uri.EscapeDataString(entry.Value ?? string.Empty));
            }
            return builder.ToString();
        }
    }
}
