/*
 * Wraps a Windows.Storage folder with helpers to open a subfolder and to empty the folder's
 * contents.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.FileProperties;

namespace ObleNex.Models.FileSystem
{
    internal class FolderHandleModel
    {
        /// <summary>
        /// The UWP Folder handle for system use, not for sdk host use. 
        /// </summary>
        internal StorageFolder UwpStorageFolder { get; private set; }

        public FolderHandleModel(StorageFolder storageFolder)
        {
            this.UwpStorageFolder = storageFolder; 
        }

        public string Name
        {
            get
            {
                return UwpStorageFolder.Name; 
            }
        }

        /// <summary>
        /// Opens the named subfolder, creating it if needed, and blocks the calling thread until
        /// the storage call completes.
        /// </summary>
        internal FolderHandleModel CreateSubFolder(string path)
        {
            StorageFolder newFolder = this.UwpStorageFolder.CreateFolderAsync(path, CreationCollisionOption.OpenIfExists).GetAwaiter().GetResult();
            return new FolderHandleModel(newFolder);
        }

        /// <summary>
        /// Returns true once every top-level item has been deleted. A failure while listing the
        /// folder or deleting any item is logged and returns false, leaving the later items in
        /// place.
        /// </summary>
        internal async Task<bool> DeleteAllItemsInFolder()
        {
            try
            {
                // GetItemsAsync lists both files and folders.
                var folderItems = await UwpStorageFolder.GetItemsAsync();

                foreach (var item in folderItems)
                {
                    await item.DeleteAsync();
                }

                // Any folders still present after the first pass are deleted permanently. A
                // failure on one folder is ignored, so the rest are still tried and the method can
                // still return true.
                IReadOnlyList<StorageFolder> subfolders = await UwpStorageFolder.GetFoldersAsync();

                foreach (StorageFolder folder in subfolders)
                {
                    try
                    {
                        await folder.DeleteAsync(StorageDeleteOption.PermanentDelete);

                    }
                    catch (Exception)
                    {
                    } 
                }
                return true;
            }
            catch (Exception ex)
            {
                CrossCuttingConcerns.Instrumentation.LogException(ex, "DeleteAllItemsInFolder");
            }

            return false;
        }

    }
}
