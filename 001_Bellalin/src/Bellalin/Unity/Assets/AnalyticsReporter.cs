/*
 * Keeps a shared in-memory list of analytic events in step with a local repository and uploads the
 * list as XML to the repository's URL. Awake registers the component as Instance. Only when
 * analytics is enabled in the platform service settings does it merge the stored events into the
 * shared list and start an upload coroutine. PublishReports can also be run later, for example at
 * shutdown, to flush whatever has built up since.
 */
using Bellalin.Common.Models.Games;
using Bellalin.Common.Models.Persistence;
using Bellalin.Common.Models.Reports;
using Bellalin.Unity.Assets.Games;
using System.Collections;
using UnityEngine;

namespace Bellalin.Unity.Assets
{
    public class AnalyticsReporter : MonoBehaviour
    {
        public AnalyticsReporter()
        {
            
        }

        public static AnalyticsReporter Instance { get; private set; }

        public bool HasPendingEvents { get { return Bellalin.Common.Models.Reports.Analytics.Events.Events.Count > 0; } }

        public void Awake()
        {
            Instance = this;

            if (PlatformServicesView.Instance.GameServiceSettings.UseAnalytics)
            {
                repository = PlatformServicesView.Instance.AnalyticsRepository;
                logFileRepository = PlatformServicesView.Instance.LogFileRepository;
    
                AnalyticEvents reportInRepository = repository.LoadReports();
                
                foreach(AnalyticEvent analyticEvent in reportInRepository.Events)
                {
                    Bellalin.Common.Models.Reports.Analytics.Events.Events.Add(analyticEvent);
                }
    
                StartCoroutine(this.PublishReports(false));
            }
        }
        
        /// <summary>
        /// With shouldShutdown set, GameView.OnReportPublished runs after the upload attempt
        /// whatever its result. It runs at once when there is no URL or no pending event, but never
        /// when analytics is off.
        /// </summary>
        public IEnumerator PublishReports(bool shouldShutdown)
        {
            if (PlatformServicesView.Instance.GameServiceSettings.UseAnalytics)
            {
                var repositoryUrl = this.repository.Url;
                if (!string.IsNullOrEmpty(repositoryUrl) && this.HasPendingEvents)
                {
                    var www = this.UploadReports(repositoryUrl);
    
                    // Yielding the WWW suspends the coroutine until the request completes.
                    yield return www;
    
                    // Stored and in-memory events are cleared only on success, so a failed upload
                    // keeps them for the next attempt.
                    if (www.error == null)
                    {
                        this.repository.Clear();
                        Bellalin.Common.Models.Reports.Analytics.Events.Events.Clear();
                    }
                }

                if (shouldShutdown)
                {
                    GameView.OnReportPublished(false);
                }
            }
        }

        private WWW UploadReports(string repositoryUrl)
        {
            var headers = new System.Collections.Generic.Dictionary<string, string>();
            headers.Add("Content-Type", "application/xml");

            // Because it has a body, the request is sent as a POST carrying the whole shared event
            // collection as serialized by the repository.
            var www = new WWW(repositoryUrl, this.repository.ToBytes(Bellalin.Common.Models.Reports.Analytics.Events), headers);
            return www;
        }

        private LocalAnalyticEventRepository repository;
        private ILogFileRepository logFileRepository;
    }
}
