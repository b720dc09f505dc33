using System;
using ObleNex.Controllers;
using ObleNex.Controllers.ControllerInterfaces;
using ObleNex.Controllers.ControllerInterfaces.MRAID;
using ObleNex.Controllers.ControllerInterfaces.Placements;
using ObleNex.Controllers.ControllerInterfaces.Privacy;


namespace ObleNex.CrossCuttingConcerns.AbstractFactories
{
    /// <summary>
    /// One creation method per SDK controller; each returns the interface, not the concrete type.
    /// </summary>
    internal interface IZentezaSdkAbstractFactory
    {

        /// <summary>
        /// Prepares to request ad placements and send analytics info from <see cref="IAnalyticsController"/>.
        /// </summary>
        /// <returns>Returns the <see cref="InitializationController"/>.</returns>
        IInitializationController CreateInitializationController();

        /// <summary>
        /// Create a controller for the SDK's file system storage.
        /// </summary>
        /// <param name="nameSpace"></param>
        /// <returns>Returns the <see cref="IFileSystemController"/>.</returns>
        IFileSystemController CreateFileSystemController(String nameSpace);
        
        /// <summary>
        /// Setup for storing information in databases
        /// </summary>
        /// <returns>Returns the <see cref="IDatabaseController"/>.</returns>
        IDatabaseController CreateDatabaseController();

        /// <summary>
        /// Create a model of the device's information
        /// </summary>
        /// <returns>Returns the <see cref="DeviceInfoController"/>.</returns>
        IDeviceInfoController CreateDeviceInfoController();

        /// <summary>
        /// Create a model of the publisher appid = reads it from the common entry point
        /// </summary>
        /// <returns>Returns the <see cref="PublisherAppInfoController"/>.</returns>
        IPublisherAppInfoController CreatePublisherAppInfoController();

        /// <summary>
        /// Create a model of server network requests.
        /// </summary>
        /// <returns>Returns the <see cref="RequestController"/>.</returns>
        IRequestController CreateRequestController();

        /// <summary>
        /// Create a model of in-SDK settings that persist across sessions.
        /// </summary>
        /// <returns>Returns the <see cref="PersistentSettingsController"/>.</returns>
        IPersistentSettingsController CreatePersistentSettingsController();

        //
        // Privacy Controllers
        //

        /// <summary>
        /// Create a controller responsible for supporting privacy concerns
        /// </summary>
        /// <returns>Returns the <see cref="PrivacyController"/>.</returns>
        IPrivacyController CreatePrivacyController();

        /// <summary>
        /// Create a controller responsible for supporting privacy concerns surrounding
        /// EU laws.
        /// </summary>
        /// <returns>Returns the <see cref="GdprController"/>.</returns>
        IGdprController CreateGdprController();

        /// <summary>
        /// Create a controller responsible for supporting privacy concerns surrounding
        /// US laws.
        /// </summary>
        /// <returns>Returns the <see cref="CoppaController"/>.</returns>
        ICoppaController CreateCoppaController();

        /// <summary>
        /// Create a controller responsible for supporting privacy concerns surrounding
        /// California laws.
        /// </summary>
        /// <returns>Returns the <see cref="CcpaController"/>.</returns>
        ICcpaController CreateCcpaController();

        //
        // End of Privacy Controllers
        //

        /// <summary>
        /// Create a model of the current environment's network endpoints.
        /// </summary>
        /// <returns>Returns the <see cref="EndpointController"/>.</returns>
        IEndpointController CreateEndpointController();

        /// <summary>
        /// Create a model of available placements.
        /// </summary>
        /// <returns>Returns the <see cref="IPlacementsController"/>.</returns>
        IPlacementsController CreatePlacementsController();

        //
        // MRAID Controllers
        //

        /// <summary>
        /// Create a model of properties to be sent to the MRAID SDK for initialization.
        /// </summary>
        /// <returns>Returns the <see cref="MraidBridgePropertiesController"/>.</returns>
        IMraidBridgePropertiesController CreateMraidBridgePropertiesController();

        /// <summary>
        /// Process MRAID commands received from the ad playback display.
        /// </summary>
        /// <returns>Returns the <see cref="MraidCommandReceiverController"/>.</returns>
        IMraidCommandReceiverController CreateMraidCommandReceiverController();

        //
        // End MRAID Controllers
        //

        ITpatController CreateTpatController();
    }
}
