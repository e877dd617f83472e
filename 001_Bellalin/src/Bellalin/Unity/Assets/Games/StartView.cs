/*
 * Runs the boot screen. Start runs the platform preload and quits if it fails. Update spins the
 * spinner every frame and polls the preload state; once preload is complete it initializes DOTween
 * and launches LoadAsync a single time. LoadAsync instantiates platform-specific prefabs, loads
 * the Menu level additively, then runs FadeOut, which fades and destroys the splash, the spinner
 * and this object.
 */
using Bellalin.Common.Models.PlatformServices;
using AssetBundles;
using Bellalin.Unity.Assets.Resources.Lobby;
using Bellalin.Unity.Assets.Sounds;
using DG.Tweening;
using System;
using System.Collections;
using UnityEngine;

namespace Bellalin.Unity.Assets.Games {
	public class StartView : MonoBehaviour {
		/// <summary>
		/// Seconds the splash and spinner take to fade from full to zero opacity.
		/// </summary>
		private static readonly float FadeDuration = 0.33f;
		public GameObject Splash;
		public GameObject Spinner;
		private bool appStartSucceeded;
		private bool loadingStarted;
		private bool exiting;

        public void Start() {
            GameView.Stopwatch.Start();

            try {
                // A false result quits, and an exception is logged and rethrown, so a failed
                // preload does not reach the loading steps.
                this.appStartSucceeded = PlatformServicesView.PreLoad();
                if (!this.appStartSucceeded) {
                    Application.Quit();
                }
            } catch (Exception ex) {
                Debug.LogError("Error: PreLoad!");
                Debug.LogException(ex);
                throw;
            }
        }

		public void Update() {
			// Turns the spinner 5 degrees per frame around z, so spin speed follows frame rate; it
			// still spins after exiting is set.
			this.Spinner.transform.localEulerAngles = new Vector3(
				this.Spinner.transform.localEulerAngles.x,
				this.Spinner.transform.localEulerAngles.y,
				this.Spinner.transform.localEulerAngles.z - 5.0f
			);

			bool isLoadingComplete = false;
			if (this.exiting) {
				return;
			}

			if (this.appStartSucceeded) {
				if (!this.loadingStarted) {
					IPlatformServices services = PlatformServicesView.Instance;
					this.loadingStarted = true;
					isLoadingComplete = PlatformServicesView.Instance.IsPreloaded;
				} else if (!PlatformServicesView.Instance.IsPreloaded) {
					Debug.LogError("Error: Not preloaded!");
				} else {
					isLoadingComplete = true;
				}
			}

			if (isLoadingComplete) {
                try {

                    DOTween.Init(
                        recycleAllByDefault: false,
                        useSafeMode: false,
                        logBehaviour: LogBehaviour.ErrorsOnly
                    );

                } catch (Exception ex) {
                    Debug.LogError("Error: DOTween Init!");
                    Debug.LogException(ex);
                }

                // Set before the coroutine starts, so later frames return early and LoadAsync is
                // launched once.
                this.exiting = true;
                this.StartCoroutine(this.LoadAsync());
            }
		}

		private IEnumerator LoadAsync() {
            // Runs as a separate coroutine that is not awaited, so bundle setup runs alongside the
            // resource loads below.
            this.StartCoroutine(AssetBundleLoader.Initialize());

			string[] resourcesToPreLoad =
				PlatformServicesView.Instance.GameServiceSettings.PlatformSpecificResourcesToPreLoad;

			if (resourcesToPreLoad != null) {
				for (int i = 0; i < resourcesToPreLoad.Length; ++i) {
					ResourceRequest resourceLoader =
						UnityEngine.Resources.LoadAsync("PlatformSpecific/" + resourcesToPreLoad[i]);

					yield return resourceLoader;

					// Only GameObject assets are instantiated; other asset types and failed loads
					// are skipped.
					if ((resourceLoader.asset != null) && (resourceLoader.asset is GameObject)) {
						Instantiate(resourceLoader.asset);
					}
				}
			}

			AsyncOperation loadingOperation = Application.LoadLevelAdditiveAsync((int) Level.Menu);
			yield return loadingOperation;

			yield return this.FadeOut();
		}

		private IEnumerator FadeOut() {
			GameObjectPlus splashPlus = new GameObjectPlus(this.Splash);
			GameObjectPlus loadingPlus = new GameObjectPlus(this.Spinner);

			splashPlus.SetOpacity(1.0f);
			loadingPlus.SetOpacity(1.0f);

			// For example, after 0.165 s the opacity is 1 - 0.165 / 0.33 = 0.5.
			for (float duration = 0.0f; duration < FadeDuration; duration += Time.deltaTime) {
				float opacity = 1.0f - (duration / FadeDuration);

				splashPlus.SetOpacity(opacity);
				loadingPlus.SetOpacity(opacity);

				yield return null;
			}

			// Destroy is deferred to the end of the frame, so the calls after it still run.
			Destroy(this.gameObject);
			Destroy(this.Splash);
			Destroy(this.Spinner);
		}
    }
}
