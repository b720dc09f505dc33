using ObleNex.Controllers;
using ObleNex.Controllers.ControllerInterfaces;
using ObleNex.Controllers.ControllerInterfaces.MRAID;
using ObleNex.Controllers.ControllerInterfaces.Placements;
using ObleNex.Controllers.ControllerInterfaces.Privacy;
using ObleNex.Controllers.MRAID;
using ObleNex.Controllers.Placements;
using ObleNex.Controllers.Privacy;
using ObleNex.CrossCuttingConcerns.ServerURLs;

namespace ObleNex.CrossCuttingConcerns.AbstractFactories
{
    /// <summary>
    /// Creates the SDK's real controllers.
    /// </summary>
    internal class ZentezaSdkConcreteFactory : IZentezaSdkAbstractFactory
    {
        public IInitializationController CreateInitializationController() => new InitializationController();

        public IFileSystemController CreateFileSystemController(string nameSpace) => new FileSystemController(nameSpace);

        public IDatabaseController CreateDatabaseController() => new DatabaseController();

        public IDeviceInfoController CreateDeviceInfoController() => new DeviceInfoController();

        public IPublisherAppInfoController CreatePublisherAppInfoController() => new PublisherAppInfoController();

        public IRequestController CreateRequestController() => new RequestController();

        public IPersistentSettingsController CreatePersistentSettingsController() => new PersistentSettingsController();

        public IPrivacyController CreatePrivacyController() => new PrivacyController();

        public IGdprController CreateGdprController() => new GdprController();

        public ICoppaController CreateCoppaController() => new CoppaController();

        public ICcpaController CreateCcpaController() => new CcpaController();

        public IEndpointController CreateEndpointController() => new EndpointController();

        public IPlacementsController CreatePlacementsController() => new PlacementsController();

        public IMraidBridgePropertiesController CreateMraidBridgePropertiesController() => new MraidBridgePropertiesController();

        public IMraidCommandReceiverController CreateMraidCommandReceiverController() => new MraidCommandReceiverController();

        public ITpatController CreateTpatController() => new TpatController();
    }
}
