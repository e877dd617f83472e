// Stand-in for UnityEngine (Unity is not on this machine): Java classes on Android. There is no Java
// here: static calls do nothing.
namespace UnityEngine
{
	/// <summary>A Java class; static calls on it do nothing.</summary>
	public class AndroidJavaClass
	{
		public AndroidJavaClass(string className)
		{
		}

		public void CallStatic(string methodName, params object[] args)
		{
		}
	}
}
