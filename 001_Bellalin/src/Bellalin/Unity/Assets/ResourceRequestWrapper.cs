using UnityEngine;

namespace Bellalin.Unity.Assets
{
	/// <summary>
	/// Wraps a Unity resource request.
	/// </summary>
	public sealed class ResourceRequestWrapper : IResourceRequest
	{
		readonly ResourceRequest request;
		
		/// <summary>
		/// Wraps a resource request.
		/// </summary>
		/// <param name="request">The request to wrap.</param>
		public ResourceRequestWrapper(ResourceRequest request)
		{
			this.request = request;
		}

		/// <summary>
		/// Always returns false because this is a Unity ResourceRequest.
		/// </summary>
		public bool IsAssetBundleRequest { get { return false; } }

		/// <summary>
		/// Gets the asset from the wrapped request.
		/// </summary>
		public UnityEngine.Object Asset { get { return request.asset; } }

		/// <summary>
		/// Gets whether or not the wrapped request is done.
		/// </summary>
		public bool IsDone { get { return request.isDone; } }
	}
}
