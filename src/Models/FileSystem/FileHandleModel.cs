using Windows.Storage;
using Windows.Storage.FileProperties;

namespace ObleNex.Models.FileSystem
{
    /// <summary>
    /// Wraps a storage folder and only exposes its name.
    /// </summary>
    internal class FileHandleModel
    {
        /// <summary>
        /// The UWP Folder handle for system use, not for sdk host use. 
        /// </summary>
        internal StorageFolder UwpStorageFolder { get; private set; }

        public FileHandleModel(StorageFolder storageFolder)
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
    }
}
