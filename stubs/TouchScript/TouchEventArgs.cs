// Stand-in for TouchScript (not on this machine): the touches of one touch event.
using System;
using System.Collections.Generic;

namespace TouchScript
{
	public class TouchEventArgs : EventArgs
	{
		public TouchEventArgs(IList<ITouch> touches)
		{
			this.Touches = touches;
		}

		public IList<ITouch> Touches { get; private set; }
	}
}
