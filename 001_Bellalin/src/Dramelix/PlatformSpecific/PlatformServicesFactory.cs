using System;
using Bellalin.Common.Models.PlatformServices;

namespace Dramelix.PlatformSpecific
{
    /// <summary>
    /// Makes the platform services of the platform this build is for: the PlatformServices class
    /// of Dramelix.PlatformSpecific, whose constructor is hidden, so it is made by reflection.
    /// PlatformServices.LoadModules keeps that class from being stripped.
    /// </summary>
    public sealed class PlatformServicesFactory : IPlatformServicesFactory
    {
        private readonly Type platformServicesType;

        private PlatformServicesFactory(Type platformServicesType)
        {
            this.platformServicesType = platformServicesType;
        }

        /// <summary>
        /// True when the build holds no platform services class to make.
        /// </summary>
        public bool HasPreLoadError
        {
            get { return platformServicesType == null; }
        }

        public static IPlatformServicesFactory CreateFactory()
        {
            return new PlatformServicesFactory(typeof(PlatformServicesFactory).Assembly.GetType("Dramelix.PlatformSpecific.PlatformServices"));
        }

        /// <summary>
        /// Makes the services and gives them the folders for saves and for cached files.
        /// </summary>
        public IPlatformServices CreatePlatformServices(string persistentDataPath, string temporaryDataPath)
        {
            var platformServices = (BasePlatformServices)Activator.CreateInstance(platformServicesType, true);
            platformServices.Initialize(persistentDataPath, temporaryDataPath);
            return platformServices;
        }
    }
}
