/*
 * Contract for one creative bundle: its folder name, whether it is ready to play, getting and
 * setting its state, its event id, and deleting it asynchronously.
 */
using ObleNex.Models.CreativeBundles;
using System.Threading.Tasks;

namespace ObleNex.Controllers.ControllerInterfaces.Creatives
{
    internal interface ICreativeBundleController
    {
        string FolderName { get; }
        bool BundleIsReadyToPlay();

        void SetBundleStatus(CreativeBundleModel.AdBundleState state);
        CreativeBundleModel.AdBundleState GetBundleStatus();

        Task<bool> DeleteBundle();

        string GetCurrentBundleEventId();
    }
}
