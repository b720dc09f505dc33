/*
 * File-system controller contract that exposes a settable handle to the creatives folder.
 */
using ObleNex.Models.FileSystem;

namespace ObleNex.Controllers.ControllerInterfaces
{
    internal interface IFileSystemController : IBaseController
    {

        FolderHandleModel CreativesFolder { get; set; }

    }
}
