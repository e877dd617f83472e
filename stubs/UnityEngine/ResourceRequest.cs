// Stand-in for UnityEngine (Unity is not on this machine): the result of Resources.LoadAsync, done when made.
namespace UnityEngine
{
	/// <summary>The result of Resources.LoadAsync.</summary>
	public class ResourceRequest : AsyncOperation
	{
		internal Object loaded;

		public Object asset
		{
			get { return this.loaded; }
		}
	}
}
