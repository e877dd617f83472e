// Stand-in for UnityEngine (Unity is not on this machine): Java classes on Android. There is no Java
// here: a static call is recorded in Engine.JavaCalls (e.g. a native alert the player would see).
namespace UnityEngine
{
	/// <summary>A Java class; static calls on it are recorded, not run.</summary>
	public class AndroidJavaClass
	{
		readonly string className;

		public AndroidJavaClass(string className)
		{
			this.className = className;
		}

		public void CallStatic(string methodName, params object[] args)
		{
			Engine.JavaCalls.Add(this.className + "." + methodName + "(" + string.Join(" | ", args) + ")");
		}
	}
}
