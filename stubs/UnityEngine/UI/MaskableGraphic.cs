// Stand-in for UnityEngine.UI (Unity is not on this machine): a graphic that a mask can clip.
namespace UnityEngine.UI
{
	public abstract class MaskableGraphic : Graphic
	{
	}
}
