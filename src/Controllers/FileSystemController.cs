using ObleNex.CrossCuttingConcerns;
using ObleNex.Models.FileSystem;
using System.Threading.Tasks;
using ObleNex.Controllers.ControllerInterfaces;
namespace ObleNex.Controllers
{
    /// <summary>
    /// Sets up the SDK folders for one namespace. Initialization starts in the constructor, and
    /// callers must await WaitUntilReady before they use CreativesFolder.
    /// </summary>
    internal class FileSystemController : IFileSystemController
    {
        private FileSystemModel m_fileSystemModel;
        private string m_nameSpace = string.Empty;
        private TaskCompletionSource<bool> m_ready = new TaskCompletionSource<bool>();

        public FileSystemController(string nameSpace)
        {
            this.m_nameSpace = nameSpace;
            this.m_fileSystemModel = new FileSystemModel(nameSpace);
            Initialize();
        }
        public async Task<bool> WaitUntilReady()
        {
            try
            {
                // If initialization throws, the result is never set, so this await never completes
                // and the false branch is not reached from that path.
                await m_ready.Task;
                return true;
            }
            catch (System.Exception e)
            {
                Instrumentation.LogException(e, nameof(WaitUntilReady));
                return false;
            }
        }

        public FolderHandleModel CreativesFolder
        {
            get => m_fileSystemModel.m_creativesFolder;
            set => m_fileSystemModel.m_creativesFolder = value;
        }

        /// <summary>
        /// This is async void so the constructor can start it. Exceptions are only logged, and the
        /// readiness task is left pending.
        /// </summary>
        private async void Initialize()
        {
            try
            {
                await m_fileSystemModel.Initialize(this.m_nameSpace);
                this.m_ready.SetResult(true);
            }
            catch (System.Exception e)
            {
                Instrumentation.LogException(e, nameof(Initialize));
            }
        }
    }
}
