/*
 * Provides lazily created, shared platform services. The first read of Instance ensures the
 * factory exists, loads the platform modules and builds the services from Unity's persistent data
 * and temporary cache paths.
 */
using Bellalin.Common.Models.PlatformServices;
using Dramelix.PlatformSpecific;
using UnityEngine;

namespace Bellalin.Unity.Assets
{
	internal static class PlatformServicesView
	{
		public static IPlatformServices Instance
		{
			get
			{
				if (PlatformServicesView.instance == null)
				{
					PlatformServicesView.PreLoad();
					PlatformServices.LoadModules();
					instance = factory.CreatePlatformServices(Application.persistentDataPath, Application.temporaryCachePath);
				}
				return PlatformServicesView.instance;
			}
		}

		/// <summary>
		/// Can be called early to create the factory and learn whether it hit a preload error.
		/// Instance ignores this result.
		/// </summary>
		public static bool PreLoad()
		{
			if (PlatformServicesView.factory == null)
			{
				PlatformServicesView.factory = PlatformServicesFactory.CreateFactory();
			}
			return !PlatformServicesView.factory.HasPreLoadError;
		}

		private static IPlatformServicesFactory factory;

		private static IPlatformServices instance;
	}
}
