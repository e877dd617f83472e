using System.Collections;

namespace AssetBundles
{
	/// <summary>
	/// An asset bundle operation that a coroutine can wait on: it keeps the coroutine waiting until
	/// IsDone.
	/// </summary>
	public abstract class AssetBundleLoadOperation : IEnumerator
	{
		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			return !IsDone();
		}

		public void Reset()
		{
		}

		/// <summary>Advances the operation; returns true while more Update calls are required.</summary>
		public abstract bool Update();

		public abstract bool IsDone();
	}
}
