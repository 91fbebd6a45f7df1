/*
 * Expands placeholder tokens in a URL into device paths, calling each path getter at expansion
 * time so the current value is used.
 */
using System;
using System.Collections.Generic;

using UI.Cards;

namespace DownloadSystem
{
    public static class PathDeserializer
    {
        static readonly Dictionary<string, Func<string>> pathReplacementDictionary = new Dictionary<string, Func<string>> {
			{"#Sideloaded", () => Utilities.DeviceData.ApplicationCachePath},
			{"#StreamingAssets", () => Utilities.DeviceData.StreamingAssetsPath}
		};

        public static string Deserialize(string url)
        {
            // Every occurrence of each token is replaced, and a string containing neither token
            // comes back unchanged.
            foreach (var replacement in pathReplacementDictionary)
                url = url.Replace(replacement.Key, replacement.Value());

            return url;
        }
    }
}
