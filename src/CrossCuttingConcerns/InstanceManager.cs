using ObleNex.Controllers.ControllerInterfaces;
using ObleNex.Controllers.ControllerInterfaces.MRAID;
using ObleNex.Controllers.ControllerInterfaces.Placements;
using ObleNex.Controllers.ControllerInterfaces.Privacy;
using ObleNex.CrossCuttingConcerns.AbstractFactories;

namespace ObleNex.CrossCuttingConcerns
{
    /// <summary>
    /// Holds the one instance of each SDK controller; CreateInstances replaces them all.
    /// </summary>
    internal static class InstanceManager
    {
        /// <summary>
        /// The SDK's folder name and the prefix of its request groups.
        /// </summary>
        internal static string NameSpace { get; } = "ObleNex";

        internal static IFileSystemController FileSystemController { get; private set; }
        internal static IDatabaseController DatabaseController { get; private set; }
        internal static IPersistentSettingsController PersistentSettingsController { get; private set; }
        internal static IEndpointController EndpointController { get; private set; }
        internal static IPrivacyController PrivacyController { get; private set; }
        internal static IGdprController GdprController { get; private set; }
        internal static ICoppaController CoppaController { get; private set; }
        internal static ICcpaController CcpaController { get; private set; }
        internal static IDeviceInfoController DeviceInfoController { get; private set; }
        internal static IPublisherAppInfoController PublisherAppInfoController { get; private set; }
        internal static IRequestController RequestController { get; private set; }
        internal static IPlacementsController PlacementsController { get; private set; }
        internal static IMraidBridgePropertiesController MraidBridgePropertiesController { get; private set; }
        internal static IMraidCommandReceiverController MraidCommandReceiverController { get; private set; }
        internal static ITpatController TpatController { get; private set; }
        internal static IInitializationController InitializationController { get; private set; }

        /// <summary>
        /// Creates the controllers in dependency order: InitializationController comes last, as
        /// its constructor reads the persistent settings and subscribes to the RequestController.
        /// </summary>
        internal static void CreateInstances(IZentezaSdkAbstractFactory factory)
        {
            FileSystemController = factory.CreateFileSystemController(NameSpace);
            DatabaseController = factory.CreateDatabaseController();
            PersistentSettingsController = factory.CreatePersistentSettingsController();
            EndpointController = factory.CreateEndpointController();
            PrivacyController = factory.CreatePrivacyController();
            GdprController = factory.CreateGdprController();
            CoppaController = factory.CreateCoppaController();
            CcpaController = factory.CreateCcpaController();
            DeviceInfoController = factory.CreateDeviceInfoController();
            PublisherAppInfoController = factory.CreatePublisherAppInfoController();
            RequestController = factory.CreateRequestController();
            PlacementsController = factory.CreatePlacementsController();
            MraidBridgePropertiesController = factory.CreateMraidBridgePropertiesController();
            MraidCommandReceiverController = factory.CreateMraidCommandReceiverController();
            TpatController = factory.CreateTpatController();
            InitializationController = factory.CreateInitializationController();
        }
    }
}
