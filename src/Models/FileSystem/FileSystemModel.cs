/*
 * Prepares the local storage folders. Initialize opens or creates a folder named by nameSpace
 * under the app's local folder and empties it. It then creates the database and creatives
 * subfolders and empties those too, keeping their handles in the two fields.
 */
using ObleNex.CrossCuttingConcerns;
using System;
using System.Threading.Tasks;
using Windows.Storage;

namespace ObleNex.Models.FileSystem
{
    internal class FileSystemModel
    {
        private string m_nameSpace;

        internal FolderHandleModel m_creativesFolder;
        internal FolderHandleModel m_databaseFolder;

        public FileSystemModel(string nameSpace)
        {
            m_nameSpace = nameSpace;
        }

        /// <summary>
        /// Returns false after logging if any step throws; the folder fields may then be unset or
        /// only partly set.
        /// </summary>
        internal async Task<bool> Initialize(string nameSpace)
        {
            try
            {
                StorageFolder folderSDK = await ApplicationData.Current.LocalFolder.CreateFolderAsync(nameSpace, CreationCollisionOption.OpenIfExists);
                
                FolderHandleModel sdkFolder = new FolderHandleModel(folderSDK); 

                // Clears everything left from earlier runs before the subfolders are recreated.
                await sdkFolder.DeleteAllItemsInFolder();

                m_databaseFolder = sdkFolder.CreateSubFolder("ZentezaDB");

                this.m_creativesFolder = sdkFolder.CreateSubFolder("Creatives"); 

                await this.m_databaseFolder.DeleteAllItemsInFolder();
                await this.m_creativesFolder.DeleteAllItemsInFolder();

                return true;
            }
            catch (Exception ex)
            {
                Instrumentation.LogException(ex, "Initialize"); 
            }             
            return false; 
        }
    }
}
