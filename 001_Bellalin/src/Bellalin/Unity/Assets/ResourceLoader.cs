/*
 * Central static registry and queue for asset loads. LoadResource records each request in a
 * ResourceScope list, decides whether it comes from an asset bundle or from Resources, and queues
 * it. Update starts queued fetches one at a time; on low-end devices it waits FrameDelay frames
 * between starts and forces a garbage collection. Sweep asks each scope whether the current game
 * still needs its asset and unloads or dequeues it if not. Synchronous loads and named preloads go
 * through PreloadManager.
 */
using Bellalin.Common.Models.Games;
using Bellalin.Common.Models.Games.Modes.Puzzle;
using Bellalin.Common.Models.PuzzleMode.Cutscenes;
using AssetBundles;
using Bellalin.Unity.Assets.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Bellalin.Unity.Assets
{
	public static class ResourceLoader
	{
		public static bool IsLowEndDevice = false;

		public static int ResourcesPendingUnload = 0;

		public static bool ShouldUnloadAll = false;

		public static bool SupportsPreloading = true;

		public static PreLoadManager PreloadManager = new PreLoadManager();

		static List<ResourceScope> assets = new List<ResourceScope>();
		static List<AsyncResource> pendingRequests = new List<AsyncResource>();
		static int sleeps;
		static bool simulateSlowness = false;
		static int framesUntilProcessingNextRequest = -1;
		static int FrameDelay = 50;

		static ResourceLoader()
		{
			// Devices reporting 1 to 1024 MB of system memory count as low-end, but a reported 0
			// does not. Only low-end devices keep the 50-frame gap between queued starts; others
			// use 0.
			IsLowEndDevice = SystemInfo.systemMemorySize > 0 && SystemInfo.systemMemorySize <= 1024;
			if (!IsLowEndDevice)
			{
				FrameDelay = 0;
			}
		}

		public static void DownloadAssetBundles()
		{
		}

		public static AsyncResource LoadResource<T>(string name, string path, ResourceScope scope, bool isPreload) where T : Object
		{
			if (isPreload && !SupportsPreloading)
			{
				return null;
			}

			// An existing entry with the same name is reused while it is still loading or holds an
			// asset. A non-preload call for a non-prebaked name throws AssetBundleMissingException
			// if that entry is unfinished and either has no request yet or is bundle-backed. A
			// finished entry with a null asset is dropped: a preload then requests it again, while
			// other calls throw.
			for (int i = 0; i < assets.Count; ++i)
			{
				if (assets[i].Request.Name == name)
				{
					if (!assets[i].Request.IsDone || assets[i].Request.Asset != null)
					{
						if (!isPreload && !IsPrebakedImage(name) && !assets[i].Request.IsDone)
						{
							if (assets[i].Request.Request == null || assets[i].Request.Request.IsAssetBundleRequest)
							{
								throw new AssetBundleMissingException();
							}
						}

						return assets[i].Request;
					}
					else if (assets[i].Request.IsDone)
					{
						assets.RemoveAt(i);

						if (!isPreload)
						{
							throw new AssetBundleMissingException();
						}
						else
						{
							break;
						}
					}
				}
			}

			scope.Request = new AsyncResource(name, path, simulateSlowness);

			bool assetBundledPreload = false;
			// some assets are now baked in to the executable instead of having their own bundle
			if (name.Contains("_front") || name == "background_nile_puzzle")
			{
				switch (name)
				{
					case "background_goblin_front":
					case "background_sausage_front":
					case "background_sea_front":
					case "background_nile_front":
					case "background_nile_puzzle":
						assetBundledPreload = false;
						break;
					default:
						assetBundledPreload = true;
						break;
				}
			}
			else if (typeof(T) == typeof(GameObject))
			{
				assetBundledPreload = true;
			}
			else if (!name.Contains("story_1."))
			{
				name += ".png";
				assetBundledPreload = true;
			}

			if (assetBundledPreload)
			{
				// A bundle load starts at once only when nothing is queued; otherwise it waits its
				// turn through FetchAction. Resources loads are always deferred.
				if (pendingRequests.Count == 0)
				{
					AssetBundleRequestWrapper<T> request = AssetBundleLoader.LoadAsync<T>(path, name, isPreload);
					scope.Request.Request = request;
				}
				else
				{
					scope.Request.FetchAction = () =>
					{
						return AssetBundleLoader.LoadAsync<T>(path, name, isPreload);
					};
				}
			}
			else
			{
				scope.Request.FetchAction = () =>
				{
					ResourceRequest request = UnityEngine.Resources.LoadAsync<T>(path);
					return new ResourceRequestWrapper(request);
				};
			}
			pendingRequests.Add(scope.Request);
			assets.Add(scope);

			return scope.Request;
		}

		public static void UnloadUnusedResources()
		{
			if (ResourcesPendingUnload > 0)
			{
				ResourcesPendingUnload = 0;

				if (simulateSlowness)
				{
					Thread.Sleep(2000); // simulate slow performance by sleeping the thread
				}
			}
		}

		public static AsyncResource GetResource<T>(string name)
		{
			foreach (var asset in assets)
			{
				if (asset.Request.Name == name)
				{
					return asset.Request;
				}
			}

			return null;
		}

		public static void PreLoad<T>(string name) where T : UnityEngine.Object
		{
			PreloadManager.PreLoad<T>(name);
		}

		public static T ResourcesLoad<T>(string name, string source, bool keepCached = false) where T : Object
		{
			return PreloadManager.ForceLoad<T>(name, source, keepCached);
		}

		/// <summary>
		/// Removes scopes the game no longer needs, but only if the asset is loaded or the fetch
		/// has not started. i is decremented after each RemoveAt so the shifted next entry is not
		/// skipped. Any removal triggers a collection on low-end devices and delays the next queued
		/// start by FrameDelay frames.
		/// </summary>
		public static void Sweep(Game game)
		{
			int numberRemoved = 0;
			for (int i = 0; i < assets.Count; ++i)
			{
				if (assets[i].Request.IsDone && assets[i].ShouldUnloadAsset(game))
				{
					numberRemoved++;
					ResourcesPendingUnload++;

					UnityEngine.Resources.UnloadAsset(assets[i].Request.Asset);
					assets.RemoveAt(i);
					i--;
				}
				else if (!assets[i].Request.HasStarted && assets[i].ShouldUnloadAsset(game))
				{
					numberRemoved++;
					ResourcesPendingUnload++;

					bool found = false;
					for (int j = 0; j < pendingRequests.Count; ++j)
					{
						if (pendingRequests[j] == assets[i].Request)
						{
							found = true;
							pendingRequests.RemoveAt(j);
							break;
						}
					}
					assets.RemoveAt(i);
					i--;
				}
			}
			if (numberRemoved > 0)
			{
				TryGCCollect();
				framesUntilProcessingNextRequest = FrameDelay;
			}
		}

		public static void Update()
		{
			// The Unity3D API for loading Asset sBundles will crash on low-spec devices if more than one
			// asset bundle is loading at a time (common even on iPhone 4).  
			// As such, we queue requests and submit one at a time.
			for (int i = 0; i < assets.Count; ++i)
			{
				assets[i].Request.Update();
			}

			framesUntilProcessingNextRequest--;
			// Example with FrameDelay 50: after a queued request starts, the next cannot start
			// until at least 50 more Update calls have run, even if the first finishes sooner.
			// With FrameDelay 0, a finished head can be followed by a new start in the same call.
			while (pendingRequests.Count > 0)
			{
				if (pendingRequests[0].IsDone)
				{
					pendingRequests.RemoveAt(0);
					if (pendingRequests.Count > 0 && framesUntilProcessingNextRequest <= 0)
					{
						pendingRequests[0].StartFetchAction();
						TryGCCollect();
						framesUntilProcessingNextRequest = FrameDelay;
					}
				}
				else
				{
					if (!pendingRequests[0].HasStarted)
					{
						if (framesUntilProcessingNextRequest <= 0)
						{
							pendingRequests[0].StartFetchAction();
							TryGCCollect();
							framesUntilProcessingNextRequest = FrameDelay;
						}
						break;
					}
					else
					{
						break;
					}
				}
			}

			if (ShouldUnloadAll)
			{
				ShouldUnloadAll = false;
				UnloadUnusedResources();
			}
		}

		static void TryGCCollect()
		{
			if (IsLowEndDevice)
			{
				System.GC.Collect();
				System.GC.WaitForPendingFinalizers();	// This prevents flakey crashes
			}
		}

		static bool IsPrebakedImage(string name)
		{
			return name.Contains("story_1.")
				|| name.Equals("background_goblin_front")
				|| name.Equals("background_sausage_front")
				|| name.Equals("background_sea_front")
				|| name.Equals("background_nile_front")
				|| name.Equals("background_nile_puzzle");
		}
	}
}
