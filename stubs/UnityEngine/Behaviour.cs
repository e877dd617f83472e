// Stand-in for UnityEngine (Unity is not on this machine): a component that can be switched on and off.
namespace UnityEngine
{
	/// <summary>A component with an on/off switch; switching sends OnEnable/OnDisable while its object is active.</summary>
	public class Behaviour : Component
	{
		bool enabledValue = true;

		public bool enabled
		{
			get { return this.enabledValue; }
			set
			{
				if (this.enabledValue == value)
				{
					return;
				}
				this.enabledValue = value;
				if (this.awoken && this.gameObject != null && this.gameObject.activeCached && !this.destroyed)
				{
					Messaging.CallLifecycle(this, value ? "OnEnable" : "OnDisable");
				}
			}
		}

		public bool isActiveAndEnabled
		{
			get { return this.enabledValue && this.gameObject != null && this.gameObject.activeInHierarchy; }
		}
	}
}
