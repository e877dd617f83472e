/*
 * Implements the shared trace writer on top of Unity, building each entry as the component, the
 * level and the formatted message joined by "|"; for example, a Debug call with "x={0}" and 5
 * writes "Component|Debug|x=5" to the Unity console.
 */
using System;

using Bellalin.Common.Models.Tracing;
using UnityEngine;

namespace Bellalin.Unity.Assets
{
    internal class UnityTraceWriter : Bellalin.Common.Models.Tracing.ITraceWriter
    {
        public UnityTraceWriter()
        {
        }

        public void WriteError(TraceComponent component, string message, params object[] args)
        {
            // String.Format throws a FormatException when the message's placeholders refer to more
            // arguments than were passed.
            string entry = component + "|Error|" + String.Format(message, args);
            string stackTrace = String.Empty;
            
            // The Instance null check comes first, so the settings are only read once the services
            // view exists.
            bool isAnalyticsEnabled = (PlatformServicesView.Instance != null) && PlatformServicesView.Instance.GameServiceSettings.UseAnalytics;
        }

        public void WriteDebug(TraceComponent component, string message, params object[] args)
        {
            string entry = component + "|Debug|" + String.Format(message, args);

            Debug.Log(entry);
        }

        public void WriteInfo(TraceComponent component, string message, params object[] args)
        {
            string entry = component + "|Info|" + String.Format(message, args);
        }

        public void WriteWarning(TraceComponent component, string message, params object[] args)
        {
            string entry = component + "|Warning|" + String.Format(message, args);
        }
    }
}
