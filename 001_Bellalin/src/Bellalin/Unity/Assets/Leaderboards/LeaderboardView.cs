/*
 * Draws a scoreboard data context as up to six text rows with profile pictures and a selection
 * cursor. It also shows overlay panels for the no-results, error and pending states. Update polls
 * the data context each frame and compares its state, selected scoreboard, selected index and
 * per-row picture ids against cached copies. It calls UpdateScores only when one of them differs;
 * UpdateScores rebuilds rows through RebuildScoreText and restarts the fade-in only when the
 * scoreboard or state changed. Touches inside the scoreboard rectangle become a row index that is
 * selected or, if already selected, confirmed. Update relies on OnInitialize having created the
 * dictionaries and found the Scores, Names and Cursor children.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Bellalin.Common.Models.Network.Graphics;
using Bellalin.Common.Models.Resources;
using Bellalin.Common.Models.Stats;
using Bellalin.Unity.Assets.Challenges;
using Bellalin.Unity.Assets.Graphics;
using Bellalin.Unity.Assets.Input;
using Bellalin.Unity.Assets.Resources;
using Bellalin.Unity.Assets.UI.ModernUI;
using TMPro;
using UnityEngine;

namespace Bellalin.Unity.Assets.Leaderboards
{
	internal class LeaderboardView : ViewBase<IScoreboard>
	{
		public Sprite[] Buttons;

		public Sprite[] Borders;

		/// <summary>
		/// Sprite given to every border object created next to a profile picture.
		/// </summary>
		public Sprite ProfileBorder;

		/// <summary>
		/// Instantiated the first time the state is NoResults with an empty score list; the prefab
		/// needs a child named Label with a TextMeshPro and an AnimateBlock on its root, as do the
		/// other two prefabs.
		/// </summary>
		public GameObject NoResultsPrefab;

		public GameObject ErrorPrefab;

		public GameObject ProgressPrefab;

		/// <summary>
		/// Local position captured in OnInitialize; selectedPosition is the same point raised by
		/// 0.1 on y.
		/// </summary>
		private Vector3 originalPosition;

		private Vector3 selectedPosition;

		/// <summary>
		/// Cached copies of the data context's scoreboard id and type; a difference from either
		/// counts as a new scoreboard and requests an animated rebuild.
		/// </summary>
		private ScoreboardId selectedId;

		private ScoreboardType selectedType;

		private GameObjectPlus scoresContainer;

		private AnimateBlock errorView;

		private AnimateBlock noResultsView;

		private AnimateBlock pendingView;

		/// <summary>
		/// Null until the first Update, so the first frame is treated as a state change.
		/// </summary>
		private ScoreboardResultState? previousScoreboardState;

		/// <summary>
		/// Last selection index seen; starts at -1, and a negative value keeps the cursor hidden.
		/// </summary>
		private int selectedScore = -1;

		private Transform cursor;

		/// <summary>
		/// Pooled picture and border objects keyed by row within the viewport (0 to 5), created
		/// together on first use and reused afterwards.
		/// </summary>
		private Dictionary<int, SpriteRenderer> profilePics;

		private Dictionary<int, Transform> profileBorders;

		/// <summary>
		/// Picture id per score as recorded at rebuild time, with uint.MaxValue for scores without
		/// a picture; null until the first rebuild.
		/// </summary>
		private uint[] profilePictureIds;

		/// <summary>
		/// Touch hit area, 4 units wide with a negative height so it extends 6 units downward from
		/// its top edge.
		/// </summary>
		private Rect scoreboardBounds;

		private float scoreHeight;

		/// <summary>
		/// One TextMeshPro holds all visible rows, so every rebuild replaces the whole text.
		/// </summary>
		private TextMeshPro names;

		public void Update()
		{
			bool needsUpdate = false;
			bool shouldAnimate = false;
			ScoreboardResultState state = base.DataContext.State;
			// HasValue catches the first frame; any change of state, scoreboard type or scoreboard
			// id both rebuilds and animates.
			if (previousScoreboardState != state || !previousScoreboardState.HasValue || selectedType != base.DataContext.SelectedScoreboardType || selectedId != base.DataContext.SelectedScoreboardId)
			{
				needsUpdate = true;
				shouldAnimate = true;
				selectedId = base.DataContext.SelectedScoreboardId;
				selectedType = base.DataContext.SelectedScoreboardType;
				previousScoreboardState = state;
				// Each overlay panel is created on first need and afterwards only shown or hidden;
				// this one shows only for NoResults with no scores.
				if (previousScoreboardState == ScoreboardResultState.NoResults && base.DataContext.Scores.Count == 0 && noResultsView == null)
				{
					GameObject noResultsObject = Instantiate(NoResultsPrefab);
					noResultsObject.transform.SetParent(base.transform);
					noResultsObject.transform.localPosition = Vector3.zero;
					noResultsObject.transform.FindChild("Label").GetComponent<TextMeshPro>().text = Strings.Localize(StringId.NO_RESULTS);
					noResultsView = noResultsObject.GetComponent<AnimateBlock>();
					noResultsView.Animate();
				}
				else if (noResultsView != null)
				{
					if (previousScoreboardState == ScoreboardResultState.NoResults && base.DataContext.Scores.Count == 0)
					{
						noResultsView.gameObject.SetActive(true);
						noResultsView.Animate();
					}
					else if (noResultsView.gameObject.activeSelf)
					{
						noResultsView.gameObject.SetActive(false);
						noResultsView.StopAllCoroutines();
					}
				}
				// Both failure states share one error panel, and its text is set only at the
				// moment the panel is created.
				bool hasError = state == ScoreboardResultState.QueryFailed || state == ScoreboardResultState.PrivilegesNotAllowed;
				if (hasError && errorView == null)
				{
					GameObject errorObject = Instantiate(ErrorPrefab);
					errorObject.transform.SetParent(base.transform);
					errorObject.transform.localPosition = Vector3.zero;
					// PrivilegesNotAllowed formats its message with the controller's input type
					// and the profile's platform services type; QueryFailed uses the no-connection
					// message.
					string errorText = ((state != ScoreboardResultState.PrivilegesNotAllowed) ? Strings.Localize(StringId.NO_CONNECTION) : Strings.Localize(StringId.NOT_ALLOWED_TO_VIEW_LEADERBOARD, base.DataContext.Controller.PlatformInputType, base.DataContext.Profile.PlatformServicesType));
					errorObject.transform.FindChild("Label").GetComponent<TextMeshPro>().text = errorText;
					errorView = errorObject.GetComponent<AnimateBlock>();
					errorView.Animate();
				}
				else if (errorView != null)
				{
					if (hasError && !errorView.gameObject.activeSelf)
					{
						errorView.gameObject.SetActive(true);
						errorView.Animate();
					}
					else if (!hasError && errorView.gameObject.activeSelf)
					{
						errorView.gameObject.SetActive(false);
						errorView.StopAllCoroutines();
					}
				}
				if (state == ScoreboardResultState.Pending && pendingView == null)
				{
					GameObject progressObject = Instantiate(ProgressPrefab);
					progressObject.transform.SetParent(base.transform);
					progressObject.transform.localPosition = Vector3.zero;
					progressObject.transform.FindChild("Label").GetComponent<TextMeshPro>().text = Strings.Localize(StringId.PENDING_LEADERBOARD);
					pendingView = progressObject.GetComponent<AnimateBlock>();
					pendingView.Animate();
				}
				else if (pendingView != null)
				{
					if (state == ScoreboardResultState.Pending && !pendingView.gameObject.activeSelf)
					{
						pendingView.gameObject.SetActive(true);
						pendingView.Animate();
					}
					else if (state != ScoreboardResultState.Pending && pendingView.gameObject.activeSelf)
					{
						pendingView.gameObject.SetActive(false);
						pendingView.StopAllCoroutines();
					}
				}
			}
			bool picturesChanged = false;
			// Picture checks run only when nothing has already requested a rebuild and ids have
			// been recorded; a count mismatch, a changed id or a picture needing refresh forces
			// one.
			if (profilePictureIds != null && !needsUpdate)
			{
				if (profilePictureIds.Length != base.DataContext.Scores.Count)
				{
					picturesChanged = true;
				}
				else
				{
					for (int i = 0; i < base.DataContext.Scores.Count; i++)
					{
						IScore score = base.DataContext.Scores[i];
						if (score.ProfilePicture != null && (score.ProfilePicture.NeedsRefreshedSinceLastQuery() || profilePictureIds[i] != score.ProfilePicture.Id))
						{
							picturesChanged = true;
						}
					}
				}
			}
			if (picturesChanged)
			{
				needsUpdate = true;
			}
			// A selection change alone rebuilds without restarting the fade.
			if (selectedScore != base.DataContext.SelectedScoreIndex)
			{
				selectedScore = base.DataContext.SelectedScoreIndex;
				needsUpdate = true;
			}
			if (needsUpdate)
			{
				UpdateScores(shouldAnimate);
			}
			if (TouchController.Instance.PointsOfLastContact.Count > 0)
			{
				// Bounds are recomputed each frame from the container's world position, with the
				// top edge half a row (0.24) above it, so the hit area follows the container.
				Vector3 position = scoresContainer.GameObject.transform.position;
				position.y += scoreHeight / 2f;
				scoreboardBounds = new Rect(position, new Vector2(4f, -6f));
				foreach (Vector2 point in TouchController.Instance.PointsOfLastContact)
				{
					// allowInverse is required because the rectangle's height is negative.
					if (scoreboardBounds.Contains(point, allowInverse: true))
					{
						// Row below the top edge, truncated toward zero, plus the viewport offset. Example: with scoreHeight
						// 0.48, a touch 1.0 below the top gives -(int)(-1.0 / 0.48) = 2.
						int touchedIndex = -(int)((point.y - scoreboardBounds.y) / scoreHeight) + base.DataContext.ViewportOffset;
						// A tap on the selected row injects MENU_2 as a confirm; any other row
						// inside the list becomes the selection, and rows past the end are
						// ignored.
						if (base.DataContext.SelectedScoreIndex == touchedIndex)
						{
							TouchController.Instance.AddInput(TouchController.Instance, Common.Models.Input.ActionType.MENU_2);
						}
						else if (touchedIndex >= 0 && touchedIndex < base.DataContext.Scores.Count)
						{
							base.DataContext.SelectedScoreIndex = touchedIndex;
						}
					}
				}
			}
		}

		/// <summary>
		/// Copies the current scoreboard id and type so the first Update does not see them change;
		/// the null cached state still forces the first rebuild. The cursor stays hidden until a
		/// rebuild places it.
		/// </summary>
		protected override void OnInitialize()
		{
			profilePics = new Dictionary<int, SpriteRenderer>();
			profileBorders = new Dictionary<int, Transform>();
			originalPosition = base.transform.localPosition;
			selectedPosition = originalPosition + new Vector3(0f, 0.1f);
			selectedId = base.DataContext.SelectedScoreboardId;
			selectedType = base.DataContext.SelectedScoreboardType;
			scoresContainer = new GameObjectPlus(base.transform.FindChild("Scores").gameObject);
			// Row height used for touch hit-testing and the half-row offset of the bounds.
			scoreHeight = 0.48f;
			Vector3 position = scoresContainer.GameObject.transform.position;
			position.y += scoreHeight / 2f;
			scoreboardBounds = new Rect(position, new Vector2(4f, -6f));
			names = scoresContainer.GameObject.transform.FindChild("Names").GetComponent<TextMeshPro>();
			cursor = scoresContainer.GameObject.transform.FindChild("Cursor");
			cursor.gameObject.SetActive(value: false);
		}

		/// <summary>
		/// Text and pictures are rebuilt on every call; only an animated update hides the container
		/// and restarts the fade.
		/// </summary>
		private void UpdateScores(bool shouldAnimate)
		{
			RebuildScoreText();
			if (shouldAnimate)
			{
				scoresContainer.GameObject.SetActive(value: false);
				// Stopping by name before starting keeps a single fade running, since string-based
				// StopCoroutine only stops coroutines started by that name.
				StopCoroutine("AnimateScoreContainer");
				StartCoroutine("AnimateScoreContainer");
			}
		}

		/// <summary>
		/// Shows the container fully transparent, waits 0.1 s, then adds ten times the frame time
		/// to opacity each frame, so the fade takes about 0.1 s; the final set ensures full opacity
		/// once the loop ends.
		/// </summary>
		private IEnumerator AnimateScoreContainer()
		{
			scoresContainer.GameObject.SetActive(value: true);
			scoresContainer.SetOpacity(0f);
			yield return new WaitForSeconds(0.1f);
			float i = 0f;
			for (; i < 1f; i += Time.deltaTime * 10f)
			{
				scoresContainer.SetOpacity(i);
				yield return null;
			}
			scoresContainer.SetOpacity(1f);
		}

		/// <summary>
		/// Builds rows starting at ViewportOffset, each as rank and name, a value line and a blank
		/// line, with the selected row coloured black.
		/// </summary>
		private void RebuildScoreText()
		{
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			int visibleCount = 6;
			int viewportOffset = base.DataContext.ViewportOffset;
			// All pooled pictures are hidden first and only drawn rows are reactivated, so shorter
			// lists leave the extra pictures hidden.
			foreach (int key in profilePics.Keys)
			{
				profilePics[key].gameObject.SetActive(value: false);
				profileBorders[key].gameObject.SetActive(value: false);
			}
			// Cursor row is relative to the viewport: selected index 7 with offset 5 gives row 2
			// and y = 2 * -0.78 - 0.2 = -1.76.
			int cursorRow = base.DataContext.SelectedScoreIndex - viewportOffset;
			selectedScore = base.DataContext.SelectedScoreIndex;
			cursor.localPosition = new Vector3(1.9f, (float)cursorRow * -0.78f - 0.2f, 1f);
			cursor.gameObject.SetActive(selectedScore >= 0);
			// The id array is rebuilt when missing or sized differently from the score list.
			if (profilePictureIds == null || profilePictureIds.Length != base.DataContext.Scores.Count)
			{
				profilePictureIds = new uint[base.DataContext.Scores.Count];
				for (int i = 0; i < base.DataContext.Scores.Count; i++)
				{
					IPicture profilePicture = base.DataContext.Scores[i].ProfilePicture;
					profilePictureIds[i] = ((profilePicture != null) ? profilePicture.Id : uint.MaxValue);
				}
			}
			// Stops after six rows or at the end of the list: offset 10 with 13 scores draws
			// indices 10, 11 and 12.
			for (int j = viewportOffset; j < viewportOffset + visibleCount && j < base.DataContext.Scores.Count; j++)
			{
				IScore score = base.DataContext.Scores[j];
				string format = ((base.DataContext.SelectedScoreIndex == j) ? "<color=black>{0}. {1}\n{2}\n\n</color>" : "{0}. {1}\n{2}\n\n");
				builder.AppendFormat(format, Strings.Localize(StringId.SCOREBOARD_RANK, score.Rank), score.PlayerName, Strings.Localize(base.DataContext.ScoreValue, score.Value));
				SpriteRenderer picRenderer = null;
				if (!profilePics.ContainsKey(j - viewportOffset))
				{
					GameObject picObject = new GameObject();
					picObject.name = "ProfilePic" + (j - viewportOffset);
					picObject.transform.SetParent(scoresContainer.GameObject.transform);
					picObject.transform.localScale = Vector3.one;
					picObject.transform.localPosition = new Vector3(0.45f, (float)j * -0.78f - 0.2f);
					picObject.layer = scoresContainer.GameObject.layer;
					picRenderer = picObject.AddComponent<SpriteRenderer>();
					profilePics[j - viewportOffset] = picRenderer;
					GameObject borderObject = new GameObject();
					borderObject.name = "ProfilePicBorder" + (j - viewportOffset);
					borderObject.transform.SetParent(scoresContainer.GameObject.transform);
					borderObject.transform.localScale = Vector3.one;
					borderObject.transform.localPosition = new Vector3(0.45f, (float)j * -0.78f - 0.2f, -1f);
					borderObject.layer = scoresContainer.GameObject.layer;
					SpriteRenderer borderRenderer = borderObject.AddComponent<SpriteRenderer>();
					borderRenderer.sprite = ProfileBorder;
					profileBorders[j - viewportOffset] = borderObject.transform;
				}
				else
				{
					picRenderer = profilePics[j - viewportOffset];
					picRenderer.gameObject.SetActive(value: true);
					profileBorders[j - viewportOffset].gameObject.SetActive(value: true);
				}
				bool hasPicture = false;
				// A picture counts only if its sprite has positive width; scale = 60 / (100 *
				// width), so a 1.2-unit sprite gets 0.5 and draws 0.6 units wide.
				if (score.ProfilePicture != null)
				{
					IUnityPicture unityPicture = (IUnityPicture)score.ProfilePicture;
					picRenderer.sprite = unityPicture.Sprite;
					if (unityPicture.Sprite != null)
					{
						float width = unityPicture.Sprite.bounds.size.x;
						if (width > 0f)
						{
							hasPicture = true;
							float scale = 60f / (100f * width);
							picRenderer.transform.localScale = new Vector3(scale, scale, scale);
						}
					}
				}
				// Without a usable picture the row falls back to the avatar sprite for
				// CharacterIndex at scale 1.
				if (!hasPicture)
				{
					picRenderer.sprite = ProfileSpriteFactory.Instance.GetProfileSpriteForAvatarType((Common.Models.Players.AvatarType)score.CharacterIndex);
					picRenderer.transform.localScale = Vector3.one;
				}
				// The border copies the picture's scale so it frames the picture at either size.
				profileBorders[j - viewportOffset].transform.localScale = picRenderer.transform.localScale;
			}
			names.text = builder.ToString();
		}
	}
}
