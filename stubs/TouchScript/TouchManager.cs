// Stand-in for TouchScript (not on this machine): the touch manager's four phase events. There is no
// touch screen here, so nothing raises them unless a caller (the host or a test) does through Raise….
using System;
using System.Collections.Generic;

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

		public void RaiseTouchesBegan(IList<ITouch> touches)
		{
			Raise(this.TouchesBegan, touches);
		}

		public void RaiseTouchesMoved(IList<ITouch> touches)
		{
			Raise(this.TouchesMoved, touches);
		}

		public void RaiseTouchesEnded(IList<ITouch> touches)
		{
			Raise(this.TouchesEnded, touches);
		}

		public void RaiseTouchesCancelled(IList<ITouch> touches)
		{
			Raise(this.TouchesCancelled, touches);
		}

		void Raise(EventHandler<TouchEventArgs> handler, IList<ITouch> touches)
		{
			if (handler != null)
			{
				handler(this, new TouchEventArgs(touches));
			}
		}
	}
}
