/*
 * Wraps one ad response as a creative bundle stored in a named folder. The constructor builds a
 * CreativeBundleModel from the response and then a loader chosen by ad type. The loader registers
 * the part URLs in that model and records each part as its download completes. DownloadAssets
 * queues those URLs through the shared request controller. Readiness and status are read from the
 * same model, so they reflect the loader's updates. DeleteBundle removes the bundle's folder under
 * the creatives folder.
 */
using System;
using System.Threading.Tasks;
using ObleNex.Controllers.ControllerInterfaces.Creatives;
using ObleNex.Controllers.CreativeBundles.CreativeBundleLoaders;
using ObleNex.CrossCuttingConcerns;
using ObleNex.CrossCuttingConcerns.ServerURLs;
using ObleNex.Models.CreativeBundles;
using ObleNex.Models.FileSystem;
using ObleNex.Models.ServerModels.Responses;
using Windows.Storage;

namespace ObleNex.Controllers.CreativeBundles
{
    internal class CreativeBundleController : ICreativeBundleController
    {
        private AdResponse m_adResponse;
        private ICreativeBundleLoaderController m_creativeBundleLoader;
        private CreativeBundleModel m_creativeBundleModel;
        private string m_placementName;
        public string FolderName { get; private set; }

        public CreativeBundleController(AdResponse response, string placementName, string folderName)
        {
            m_adResponse = response;
            m_placementName = placementName;
            FolderName = folderName;

            // The model must exist before SetupBundleLoader runs, because the loader receives it
            // and fills its PartsUrls; in the other order the loader would get null.
            m_creativeBundleModel = new CreativeBundleModel(m_adResponse);

            SetupBundleLoader();
        }

        public bool BundleIsReadyToPlay()
        {
            // True only when the model reports every part URL downloaded; the loader records each
            // finished download in the model.
            return m_creativeBundleModel.CheckIfAllPartsHaveBeenDownloaded();
        }

        /// <summary>
        /// Makes two passes over the same part keys. The first queues URLs ending in .zip, compared
        /// case-insensitively through ToLower, so "A.ZIP" counts; the second queues everything
        /// else, so zip downloads are requested first. Each call passes the placement, URL, event
        /// id, part key and folder. If the request controller is null, the null-conditional call
        /// skips the request.
        /// </summary>
        internal void DownloadAssets(CreativeBundleController creativeBundleController)
        {
            // First try downloading the zip files - that's where most of the data is.
            foreach (var key in m_creativeBundleModel.PartsUrls.Keys)
            {
                if (m_creativeBundleModel.PartsUrls[key].ToLower().EndsWith(".zip"))
                {
                    InstanceManager.RequestController?.DownloadAsset(m_placementName, m_creativeBundleModel.PartsUrls[key], m_creativeBundleModel.EventId, key, FolderName);
                }
            }

            // Now try downloading everything else.
            foreach (var key in m_creativeBundleModel.PartsUrls.Keys)
            {
                if (!m_creativeBundleModel.PartsUrls[key].ToLower().EndsWith(".zip"))
                {
                    InstanceManager.RequestController?.DownloadAsset(m_placementName, m_creativeBundleModel.PartsUrls[key], m_creativeBundleModel.EventId, key, FolderName);
                }
            }

            // The returned task is not awaited, so DownloadAssets returns without waiting for the
            // pending-request check.
            InstanceManager.RequestController?.CheckForPendingRequests();
        }

        /// <summary>
        /// Chooses the loader from the response's AdType string. For zenteza_mraid, the
        /// MraidBundleLoaderController constructor subscribes to request completions and adds the
        /// deduplicated part URLs to the shared model. The switch needs the model and FolderName,
        /// so it must run after they are set.
        /// </summary>
        private void SetupBundleLoader()
        {
            switch (m_adResponse.AdType)
            {
                case "zenteza_local":
                    throw new Exception("Not yet Implemented!");
                case "zenteza_streaming":
                    throw new Exception("Not yet Implemented!");
                case "zenteza_mraid":
                    m_creativeBundleLoader = new MraidBundleLoaderController(m_adResponse, m_creativeBundleModel, m_placementName, FolderName);
                    break;
                case "third_party_mraid":
                    throw new Exception("Not yet Implemented!");
            }
        }

        public string GetCurrentBundleEventId()
        {
            if (m_creativeBundleModel != null)
            {
                return m_creativeBundleModel.EventId;
            }

            // Reached only when there is no model; the error is logged and an empty string is
            // returned instead of throwing.
            Instrumentation.LogError("Tried to get event id, but didn't have a bundle!", nameof(GetCurrentBundleEventId));
            return string.Empty;
        }

        /// <summary>
        /// Status lives on the shared model, so a BAD state set by the loader after a failed
        /// download is visible through GetBundleStatus.
        /// </summary>
        public void SetBundleStatus(CreativeBundleModel.AdBundleState state)
            => m_creativeBundleModel.Status = state;

        public CreativeBundleModel.AdBundleState GetBundleStatus()
            => m_creativeBundleModel.Status;

        // ReSharper disable once CognitiveComplexity
        public async Task<bool> DeleteBundle()
        {
            try
            {
                // Without a file-system controller there is no creatives folder to reach, so the
                // delete reports false.
                if (InstanceManager.FileSystemController == null)
                {
                    return false;
                }

                var creativesFolder = InstanceManager.FileSystemController.CreativesFolder;
                // Gets the handle for this bundle's folder from the creatives folder through
                // CreateSubFolder, using FolderName.
                var bundleFolder = creativesFolder.CreateSubFolder(FolderName);

                // The folder's contents are deleted first and then the folder itself.
                // PermanentDelete removes it without sending it to the recycle bin.
                await bundleFolder.DeleteAllItemsInFolder();
                await bundleFolder.UwpStorageFolder.DeleteAsync(StorageDeleteOption.PermanentDelete);

                return true;
            }
            catch (Exception e)
            {
                // Any failure while deleting is logged and reported as false rather than thrown.
                Instrumentation.LogException(e, nameof(DeleteBundle));
                return false;
            }
        }
    }
}
