// Stand-in for TouchScript (not on this machine): the touch manager's four phase events. There is no
// touch screen here, so nothing raises them.
using System;

namespace TouchScript
{
	public class TouchManager
	{
		static readonly TouchManager instance = new TouchManager();

		public static TouchManager Instance
		{
			get { return instance; }
		}

		public event EventHandler<TouchEventArgs> TouchesBegan;

		public event EventHandler<TouchEventArgs> TouchesMoved;

		public event EventHandler<TouchEventArgs> TouchesEnded;

		public event EventHandler<TouchEventArgs> TouchesCancelled;
	}
}
