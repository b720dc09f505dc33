/*
 * Owns the file system model for one namespace and starts its asynchronous initialization from the
 * constructor. Readiness is published through a TaskCompletionSource. Callers await
 * WaitUntilReady, which yields true once the model's Initialize has finished, or false if it
 * threw. CreativesFolder reads and writes the model's field directly, with no readiness check.
 */
using ObleNex.CrossCuttingConcerns;
using ObleNex.Models.FileSystem;
using System.Threading.Tasks;
using ObleNex.Controllers.ControllerInterfaces;
namespace ObleNex.Controllers
{
    internal class FileSystemController : IFileSystemController
    {
        private FileSystemModel m_fileSystemModel;
        private string m_nameSpace = string.Empty;
        /// <summary>
        /// Completed exactly once by Initialize, with SetResult on success or SetException on
        /// failure, so every awaiter sees the same outcome.
        /// </summary>
        private TaskCompletionSource<bool> m_ready = new TaskCompletionSource<bool>();

        public FileSystemController(string nameSpace)
        {
            this.m_nameSpace = nameSpace;
            this.m_fileSystemModel = new FileSystemModel(nameSpace);
            // The constructor does not wait for this call; initialization continues after the
            // object is returned.
            Initialize();
        }
        public async Task<bool> WaitUntilReady()
        {
            try
            {
                // If initialization throws, the task holds that exception and this returns false.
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
        /// This is async void so the constructor can start it. Exceptions are logged and fault the
        /// readiness task.
        /// </summary>
        private async void Initialize()
        {
            try
            {
                // The namespace given to the constructor is passed again to the model's
                // Initialize.
                await m_fileSystemModel.Initialize(this.m_nameSpace);
                this.m_ready.SetResult(true);
            }
            catch (System.Exception e)
            {
                Instrumentation.LogException(e, nameof(Initialize));
                this.m_ready.SetException(e);
            }
        }
    }
}
