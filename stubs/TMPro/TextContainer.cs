// Stand-in for TextMesh Pro (not on this machine): the box world text is wrapped in. Nothing is laid
// out; the size is kept.
using UnityEngine;

namespace TMPro
{
	public class TextContainer : MonoBehaviour
	{
		public float width { get; set; } = 20;
	}
}
