using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using ObleNex.Controllers.ControllerInterfaces.Creatives;
using ObleNex.CrossCuttingConcerns;
using ObleNex.CrossCuttingConcerns.ServerURLs;
using ObleNex.Models.CreativeBundles;
using ObleNex.Models.ServerModels.Requests;
using ObleNex.Models.ServerModels.Responses;

namespace ObleNex.Controllers.CreativeBundles.CreativeBundleLoaders
{
    /// <summary>
    /// Loader for MRAID ads: gathers the template URL and cacheable replacements as the parts to
    /// download.
    /// </summary>
    internal class MraidBundleLoaderController : BaseBundleLoaderController, ICreativeBundleLoaderController
    {
        public MraidBundleLoaderController(AdResponse adResponse, CreativeBundleModel model, string placementName, string folderName)
            : base(adResponse, model, placementName, folderName)
        {

            Dictionary<string, string> urlsDict = GetAllUrls(adResponse, model);
            // After removing duplicates, each URL is stored under itself as the key, not under its
            // original name.
            urlsDict = RemoveDuplicateUrls(urlsDict);

            foreach (var key in urlsDict.Keys)
            {
                // TryAdd leaves any part already in the model unchanged.
                model.PartsUrls.TryAdd(key, urlsDict[key]);
            }
        }

        /// <summary>
        /// Groups entries by URL and keeps one per URL, keyed by that URL. For example, {a: u1, b:
        /// u1, c: u2} becomes {u1: u1, u2: u2}. A null URL, which can't be a key, is left out.
        /// </summary>
        private Dictionary<string, string> RemoveDuplicateUrls(Dictionary<string, string> dict)
        {
            return dict
                .Where(pair => pair.Value != null)
                .GroupBy(pair => pair.Value) // Group pairs by their values
                .ToDictionary(
                    group => group.Key, // Use the value as the key for the new dictionary
                    group => group.First().Value // Use the first pair's value as the value in the new dictionary
                );
        }

        private Dictionary<string, string> GetAllUrls(AdResponse adResponse, CreativeBundleModel model)
        {
            Dictionary<string, string> urlsDict = new Dictionary<string, string>();

            // The template is always added, even when its URL is null or empty.
            urlsDict.Add("templateURL", adResponse.TemplateUrl);

            foreach (var key in adResponse.CacheableReplacements.Keys)
            {

                adResponse.CacheableReplacements.TryGetValue(key, out var value);

                // Blank replacement values are skipped, not treated as an error.
                if (!string.IsNullOrWhiteSpace(value))
                {
                    try
                    {
                        // Add throws when the key is already present, for example a replacement
                        // named "templateURL"; that marks the bundle BAD but keeps building the
                        // list.
                        urlsDict.Add(key, value);
                    }
                    catch (Exception e)
                    {
                        Instrumentation.LogException(e, nameof(GetAllUrls));
                        Instrumentation.LogError($"Bad cacheable replacement {key} : {value}", nameof(GetAllUrls));
                        model.Status = CreativeBundleModel.AdBundleState.BAD;
                    }
                }
            }

            return urlsDict;
        }
    }
}
