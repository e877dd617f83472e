// Stand-in for the Everyplay SDK (not on this machine): the pool of recording thumbnails, always
// empty since nothing is recorded.
using UnityEngine;

public class EveryplayThumbnailPool : MonoBehaviour
{
	public Texture2D[] thumbnailTextures = new Texture2D[0];

	/// <summary>How many of thumbnailTextures hold a thumbnail; none, since Everyplay.TakeThumbnail takes nothing.</summary>
	public int availableThumbnailCount { get; private set; }
}
