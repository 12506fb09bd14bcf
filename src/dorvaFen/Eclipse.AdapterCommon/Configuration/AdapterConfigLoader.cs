/*
 * Reads three comma-separated message-type lists from appSettings and builds a new list from the
 * current configuration on each property access.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;

namespace dorvaFen.Adapter.Common.Configuration
{
    /// <summary>
    /// The message-type lists of the running program's appSettings, each a comma-separated list.
    /// </summary>
    public static class AdapterConfigLoader
    {
        public static List<string> MessageTypesForCreatedDateUpdate { get { return Read("MessageTypesForCreatedDateUpdate"); } }
        public static List<string> MessageTypesForSCIDValidationException { get { return Read("MessageTypesForSCIDValidationException"); } }
        public static List<string> MessageTypesForRemapException { get { return Read("MessageTypesForRemapException"); } }

        static List<string> Read(string key)
        {
            // A missing key gives an empty list. Entries are trimmed after splitting, so "A, ,B"
            // gives "A", "" and "B", because the blank entry isn't empty until it is trimmed.
            return (ConfigurationManager.AppSettings[key] ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(i => i.Trim()).ToList();
        }
    }
}
