/*
 * Cycles a UI Image through the textures held by a scene-wide EveryplayThumbnailPool. Start looks
 * the pool up once. If the pool is missing or empty, Start deactivates the grandparent object.
 * Otherwise it keeps the Image's initial sprite as the fallback. Update shows the first texture,
 * then advances while more than one is available, and restores the fallback when the pool empties.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Replays
{
	public class EveryplayAnimatedUGUIThumbnail : MonoBehaviour
	{

		private EveryplayThumbnailPool thumbnailPool;
		private Image mainRenderer;
		private Sprite defaultTexture;
		/// <summary>
		/// Index of the pool texture on show. -1 means the saved default sprite is shown, and the
		/// next Update starts again at 0.
		/// </summary>
		private int currentIndex;
		private bool transitionInProgress;
		private float blend;
		private Dictionary<int, Sprite> textureMapping = new Dictionary<int, Sprite>();

		private void Awake()
		{
			mainRenderer = GetComponent<Image>();
		}

		private void Start()
		{
			thumbnailPool = FindObjectOfType(typeof(EveryplayThumbnailPool)) as EveryplayThumbnailPool;
			if (thumbnailPool != null && thumbnailPool.availableThumbnailCount > 0)
			{
				defaultTexture = mainRenderer.sprite;
				ResetThumbnail();
			}
			else
			{
				// Deactivating an ancestor makes this object inactive too, so Update no longer
				// runs for it.
				transform.parent.parent.gameObject.SetActive(false);
			}
		}

		private void OnDestroy()
		{
			StopTransitions();
		}

		private void OnDisable()
		{
			StopTransitions();
		}

		private void ResetThumbnail()
		{
			currentIndex = -1;
			mainRenderer.sprite = defaultTexture;
			StopTransitions();
		}

		private void StopTransitions()
		{
			transitionInProgress = false;
			StopAllCoroutines();
		}

		private void Update()
		{
			if (thumbnailPool != null)
			{
				if (thumbnailPool.availableThumbnailCount > 0)
				{
					if (currentIndex < 0)
					{
						currentIndex = 0;

						Texture2D texture = thumbnailPool.thumbnailTextures[currentIndex];
						Sprite sprite = TextureToSprite(texture);
						mainRenderer.sprite = sprite;
					}
					else if (thumbnailPool.availableThumbnailCount > 1 && (Time.frameCount % 24 == 0))
					{
						currentIndex++;
						if (currentIndex >= thumbnailPool.availableThumbnailCount)
						{
							currentIndex = 0;
						}

						Texture2D texture = thumbnailPool.thumbnailTextures[currentIndex];
						Sprite sprite = TextureToSprite(texture);
						mainRenderer.sprite = sprite;
					}
				}
				else if (currentIndex >= 0)
				{
					ResetThumbnail();
				}
			}
		}

		private Sprite TextureToSprite(Texture2D texture)
		{
			if (!textureMapping.ContainsKey(texture.GetInstanceID()))
			{
				// The rect covers the whole texture and the pivot is its centre (0.5, 0.5).
				// Caching by instance ID wraps each texture in a sprite only once.
				textureMapping[texture.GetInstanceID()] = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), Vector2.one * 0.5f);
			}
			return textureMapping[texture.GetInstanceID()];
		}
	}
}
