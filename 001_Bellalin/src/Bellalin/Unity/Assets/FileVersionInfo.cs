/*
 * Holds the build's version strings as fixed static values.
 */
using System;

namespace Bellalin.Unity.Assets
{
    internal static class FileVersionInfo
    {
		public static readonly string Version = "1.0.20170803.5728";
		public static readonly string DisplayVersion = "Release - 20170803.5728";
    }
}
