/*
 * Implements IZentezaSdkAbstractFactory for unit testing, but every create method throws
 * NotImplementedException instead of returning a controller. The class holds no state and needs no
 * call order. Constructing the factory works, and the exception is raised by whichever create
 * method is called first. Code that reaches a controller through this factory therefore fails at
 * that call. A test can rely on this only when it never asks the factory for a controller.
 */
using System;
using ObleNex.Controllers;
using ObleNex.Controllers.ControllerInterfaces;
using ObleNex.Controllers.ControllerInterfaces.MRAID;
using ObleNex.Controllers.ControllerInterfaces.Placements;
using ObleNex.Controllers.ControllerInterfaces.Privacy;


using Windows.System;

namespace ObleNex.CrossCuttingConcerns.AbstractFactories
{
    /// <summary>
    /// Because it implements IZentezaSdkAbstractFactory, it can be passed wherever that interface
    /// is accepted, with all controller creation left to throw.
    /// </summary>
    internal class ZentezaSdkUnitTestConcreteFactory : IZentezaSdkAbstractFactory
    {
        public ICcpaController CreateCcpaController()
        {
            // The throw happens per call, so every request for this controller fails the same way,
            // however many times it is made.
            throw new NotImplementedException();
        }

        public ICoppaController CreateCoppaController()
        {
            throw new NotImplementedException();
        }

        public IDatabaseController CreateDatabaseController()
        {
            throw new NotImplementedException();
        }

        public IDeviceInfoController CreateDeviceInfoController()
        {
            throw new NotImplementedException();
        }

        public IEndpointController CreateEndpointController()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// This method throws before nameSpace is used, so null, empty or any other value gives the
        /// same exception.
        /// </summary>
        public IFileSystemController CreateFileSystemController(string nameSpace)
        {
            throw new NotImplementedException();
        }

        public IGdprController CreateGdprController()
        {
            throw new NotImplementedException();
        }

        public IInitializationController CreateInitializationController()
        {
            throw new NotImplementedException();
        }

        public IMraidBridgePropertiesController CreateMraidBridgePropertiesController()
        {
            throw new NotImplementedException();
        }

        public IMraidCommandReceiverController CreateMraidCommandReceiverController()
        {
            throw new NotImplementedException();
        }

        public IPersistentSettingsController CreatePersistentSettingsController()
        {
            throw new NotImplementedException();
        }

        public IPlacementsController CreatePlacementsController()
        {
            throw new NotImplementedException();
        }

        public IPrivacyController CreatePrivacyController()
        {
            throw new NotImplementedException();
        }

        public IPublisherAppInfoController CreatePublisherAppInfoController()
        {
            throw new NotImplementedException();
        }

        public IRequestController CreateRequestController()
        {
            throw new NotImplementedException();
        }

        public ITpatController CreateTpatController()
        {
            throw new NotImplementedException();
        }
    }
}
