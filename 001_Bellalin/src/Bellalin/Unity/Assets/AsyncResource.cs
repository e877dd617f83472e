/*
 * Tracks one asset load whose underlying request may not exist yet. The resource either receives
 * its IResourceRequest directly or gets a FetchAction that StartFetchAction runs later. HasStarted
 * is true once no fetch action is pending. Update accumulates frame time so the slow-drive
 * simulation can hold IsDone false for the first 3 seconds.
 */
using System;
using UnityEngine;

namespace Bellalin.Unity.Assets
{
	/// <summary>
	/// Represents a resource that may be being loaded async but you don't know.
	/// </summary>
	public sealed class AsyncResource
	{
		IResourceRequest request;
		Func<IResourceRequest> fetchAction;
		bool shouldSimulationSlowHardDrive;
		float elapsedTime;
		bool isPreviouslyDone;
		string path;


		public AsyncResource(string name, string path, bool shouldSimulationSlowHardDrive)
		{
			Name = name;
			this.path = path;
			elapsedTime = 0f;
			this.shouldSimulationSlowHardDrive = shouldSimulationSlowHardDrive;
		}

		public string Name { get; private set; }

		public IResourceRequest Request
		{ 
			get 
			{
				return request;
			} 
			set 
			{
				request = value;
			} 
		}

		public Func<IResourceRequest> FetchAction
		{
			set
			{
				this.fetchAction = value;
			}
		}

		public bool HasStarted
		{
			get
			{
				return fetchAction == null;
			}
		}

		public bool IsDone
		{
			get
			{
				if (shouldSimulationSlowHardDrive && elapsedTime < 3.0f)
				{
					return false;
				}
				// With no request, the resource counts as done once its fetch has run. A fetch
				// that returned null therefore reports done with a null Asset.
				if (request == null)
				{
					return HasStarted;
				}
				bool isDone = request.IsDone;
				if (isDone && !isPreviouslyDone)
				{
					isPreviouslyDone = true;
				}
				return isDone;
			}
		}

		public UnityEngine.Object Asset
		{
			get
			{
				return request != null ? request.Asset : null;
			}
		}

		public void StartFetchAction()
		{
			try
			{
				if (fetchAction != null)
				{
					request = fetchAction();
				}
			}
			catch (Exception exception)
			{
				throw exception;
			}
			finally
			{
				// This is cleared even when the fetch throws, so a failed fetch is never run again
				// and the resource reports HasStarted.
				fetchAction = null;
			}
		}

		public void Update()
		{
			elapsedTime += Time.deltaTime;
		}
	}
}
