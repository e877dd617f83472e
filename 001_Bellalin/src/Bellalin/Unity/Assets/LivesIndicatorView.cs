/*
 * Shows the free-to-play lives display: a row of hearts, a countdown text, and a vertical slide on
 * and off screen, all by polling LivesManager each frame. Start clones HeartPrefab fourteen times,
 * keeping each clone's FullLife and EmptyLife children, then hides the prefab. Update recentres
 * the hearts when the maximum changes and starts an AnimateHeart coroutine for each heart whose
 * full or empty state is wrong. It also refreshes the text when its string id or time span changes
 * and eases the panel toward its target. Nothing runs unless the game is free to play and
 * LivesManager exists.
 */
using System;
using System.Collections;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Resources;
using Bellalin.Unity.Assets.Resources;
using DG.Tweening;
using UnityEngine;

namespace Bellalin.Unity.Assets
{
	internal class LivesIndicatorView : MonoBehaviour
	{
		/// <summary>
		/// Local y targets for the slide; the panel starts from the off-screen value.
		/// </summary>
		private const float OffScreenPosition = -1f;
		private const float OnScreenPosition = 0f;
		/// <summary>
		/// Pool size; MaxLifeCount must not exceed it, because hearts are indexed up to
		/// MaxLifeCount - 1.
		/// </summary>
		private const int NumberOfHeartsInScene = 14;
		private const float HeartUISpacing = 0.4f;

		public GameObject HeartPrefab;

		/// <summary>
		/// Sentinels that differ from any real value, so the first Update refreshes hearts, text
		/// and layout.
		/// </summary>
		private int lastHeartCount;
		private StringId previousLivesText;
		private TimeSpan previousUIDisplayTimespan;
		private int previousMaxLives;
		private float previousPosition;

		private GameObjectPlus livesText;
		private GameObject[] fullHearts;
		private GameObject[] emptyHearts;

		public void Start()
		{
			lastHeartCount = -1;
			livesText = new GameObjectPlus(transform.FindChild("LivesText").gameObject);
			previousLivesText = StringId.BLANK;
			previousUIDisplayTimespan = TimeSpan.MaxValue;
			previousMaxLives = -1;
			previousPosition = OffScreenPosition;

			fullHearts = new GameObject[NumberOfHeartsInScene];
			emptyHearts = new GameObject[NumberOfHeartsInScene];
			for (int i = 0; i < NumberOfHeartsInScene; i++)
			{
				GameObject gameObject = (GameObject)Instantiate(HeartPrefab);
				gameObject.transform.SetParent(transform);
				gameObject.transform.localPosition = HeartPrefab.transform.localPosition;
				gameObject.transform.localScale = HeartPrefab.transform.localScale;
				gameObject.name = "Heart" + i;

				fullHearts[i] = gameObject.transform.FindChild("FullLife").gameObject;
				emptyHearts[i] = gameObject.transform.FindChild("EmptyLife").gameObject;
			}

			// The prefab is hidden after cloning; AnimateHeart's later clones therefore start
			// inactive and are activated explicitly.
			HeartPrefab.SetActive(false);
		}

		public void Update()
		{
			if (PlatformServicesView.Instance.GameServiceSettings.IsFreeToPlay && LivesManager.Instance != null)
			{
				if (previousMaxLives != LivesManager.Instance.MaxLifeCount)
				{
					previousMaxLives = LivesManager.Instance.MaxLifeCount;
					CenterHeartsUI();
				}

				var currentHeartCount = LivesManager.Instance.LivesRemaining;
				var delayFactor = 0;
				// Changing hearts are staggered by delayFactor: losing two lives at once animates
				// the first after 0.1 s and the second after 0.3 s.
				if (lastHeartCount != currentHeartCount)
				{
					lastHeartCount = currentHeartCount;
					for (int i = 0; i < LivesManager.Instance.MaxLifeCount; i++)
					{
						// With 3 lives and a maximum of 5, hearts 0 to 2 should be full and 3 to 4
						// empty.
						bool shouldHaveLife = currentHeartCount > i;
						if (fullHearts[i].gameObject.activeSelf != shouldHaveLife)
						{
							StartCoroutine(AnimateHeart(i, shouldHaveLife, delayFactor));
							delayFactor++;
						}
					}
				}

				// Properly loaded our string...
				StringId currentLivesText = LivesManager.Instance.LivesUIString;
				TimeSpan timeSpan = LivesManager.Instance.TimeSpanForLivesUI;
				if (previousLivesText != currentLivesText || !previousUIDisplayTimespan.Equals(timeSpan))
				{
					// The cached values change only once localized strings exist, so the text
					// keeps retrying each frame until they load.
					if (Strings.LocalizedStrings != null)
					{
						previousLivesText = currentLivesText;
						previousUIDisplayTimespan = timeSpan;
						if (previousLivesText != StringId.BLANK)
						{
							// Remaining time is rounded up in the string's unit: 2.5 minutes shows
							// 3, and 89.2 seconds shows 90.
							double unit = currentLivesText == StringId.TimeTillNextLifeMinutes ? timeSpan.TotalMinutes : timeSpan.TotalSeconds;
							livesText.TextMeshPro.text = Strings.Localize(currentLivesText, (int) Math.Ceiling(unit));
						}
						else
						{
							livesText.TextMeshPro.text = string.Empty;
						}
					}
				}

				// Animate out if needed...
				bool hideUI = LivesManager.Instance.ShowUI;
				// ShowUI true targets the on-screen position.
				float position = hideUI ? OnScreenPosition : OffScreenPosition;
				if (Math.Abs(position - previousPosition) > 0.001f)
				{
					// Each frame covers a fixed fraction of the remaining distance, 15% when
					// showing and 5% when hiding, until within 0.001; from -1 toward 0, the first
					// frame reaches -0.85.
					float ratio = hideUI ? 0.15f : 0.05f;
					float toPosition = previousPosition + ratio * (position - previousPosition);
					transform.localPosition = new Vector3(transform.localPosition.x, toPosition, transform.localPosition.z);
				previousPosition = toPosition;
			}
			}
		}

		/// <summary>
		/// Swaps the heart's full and empty children at once, then after the stagger delay plays an
		/// effect on a temporary prefab clone drawn one sorting step above. A lost life floats the
		/// full heart up 0.5, grows it to 1.5 and fades it out while the empty heart fades in over
		/// one second. A gained life pops the full heart from scale 0 to 1 with an elastic ease,
		/// and the clone is then destroyed.
		/// </summary>
		private IEnumerator AnimateHeart(int index, bool showFullLife, int delayFactor)
		{
			var fullHeart = fullHearts[index].GetComponent<SpriteRenderer>();
			var emptyHeart = emptyHearts[index].GetComponent<SpriteRenderer>();
			fullHeart.gameObject.SetActive(showFullLife);
			emptyHeart.gameObject.SetActive(!showFullLife);

			yield return new WaitForSeconds(0.1f + 0.2f*delayFactor);

			var template = (GameObject) Instantiate(HeartPrefab);
			template.transform.SetParent(transform);
			template.transform.localPosition = fullHeart.transform.parent.localPosition;
			template.transform.localScale = fullHeart.transform.parent.localScale;
			template.name = fullHeart.transform.parent.name + " Animation";
			var templateSprite = template.transform.FindChild("FullLife").gameObject.GetComponent<SpriteRenderer>();
			templateSprite.gameObject.SetActive(true);
			templateSprite.sortingOrder = fullHeart.sortingOrder + 1;
			template.gameObject.SetActive(true);

			var fullStartScale = templateSprite.transform.localScale;
			var fullStartPosition = templateSprite.transform.localPosition;
			if (!showFullLife)
			{
				emptyHeart.SetOpacity(0);
				emptyHeart.DOFade(1, 1);
				templateSprite.transform.DOScale(1.5f, 1);
				templateSprite.DOFade(0, 1).SetEase(Ease.OutCubic);
				yield return templateSprite.transform.DOLocalMoveY(0.5f, 1).SetEase(Ease.OutCubic).WaitForCompletion();
				templateSprite.DOKill();
				emptyHeart.DOKill();
			}
			else
			{
				templateSprite.color = Color.white;
				templateSprite.transform.localScale = Vector3.zero;
				yield return templateSprite.transform.DOScale(1, 1).SetEase(Ease.OutElastic).WaitForCompletion();
				templateSprite.DOKill();
			}

			templateSprite.transform.localPosition = fullStartPosition;
			templateSprite.transform.localScale = fullStartScale;
			templateSprite.gameObject.SetActive(false);
			Destroy(template);
		}

		/// <summary>
		/// Centres active hearts on x = 0: a maximum of 5 gives width 1.6 and positions -0.8, -0.4,
		/// 0, 0.4, 0.8; hearts beyond the maximum are deactivated.
		/// </summary>
		private void CenterHeartsUI()
		{
			float width = (LivesManager.Instance.MaxLifeCount - 1) * HeartUISpacing;
			float startingX = width/-2;
			for (int i = 0; i < NumberOfHeartsInScene; i++)
			{
				var heartlet = fullHearts[i].transform.parent.gameObject;
				if (i >= LivesManager.Instance.MaxLifeCount)
				{
					heartlet.SetActive(false);
					continue;
				}

				heartlet.SetActive(true);
				heartlet.transform.localPosition = new Vector3(startingX, heartlet.transform.localPosition.y,heartlet.transform.localPosition.z);
				startingX += HeartUISpacing;
			}
		}

		/// <summary>
		/// Gives whole minutes rounded down from one minute upward, otherwise whole seconds rounded
		/// down, so 59.9 s gives 59 and 0.5 s gives 0.
		/// </summary>
		private static string GetCleanTimeString(TimeSpan timeSpan)
		{
			if (timeSpan.TotalMinutes >= 1 && timeSpan.TotalMinutes < 2)
				return Strings.Localize(StringId.MINUTES_CLEAN_UI_STRING, (int)Math.Floor(timeSpan.TotalMinutes)); // 1

			if (timeSpan.TotalMinutes >= 2)
				return Strings.Localize(StringId.MINUTES_CLEAN_UI_STRING, (int)Math.Floor(timeSpan.TotalMinutes)); // >=2

			if (timeSpan.TotalSeconds >= 1 && timeSpan.TotalSeconds < 2)
				return Strings.Localize(StringId.SECONDS_CLEAN_UI_STRING, (int)Math.Floor(timeSpan.TotalSeconds)); // 1

			return Strings.Localize(StringId.SECONDS_CLEAN_UI_STRING, (int)Math.Floor(timeSpan.TotalSeconds)); // 0 or >=2
		}
	}
}
