/*
 * Builds the bonus puzzle map: Start marks the active map, loads bonus puzzle data, adds a
 * GridLayoutGroup configured from serialized settings and creates one PuzzleButton per level with
 * its mode icon, localized name and played flag. Pressing a puzzle saves the horizontal scroll
 * position to user settings and loads that puzzle mode, unloading this map, and Start restores the
 * saved scroll position on return. Content width is sized for three rows of buttons. Next and
 * previous buttons step between containers, measured in viewport widths from scrollStartPosition.
 */
using System.Collections.Generic;
using RoadTrip2017.Game;
using RoadTrip2017.User;
using RoadTrip2017.Views;
using RoadTrip2017.Audio;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using BonusPuzzles = RoadTrip2017.Game.BonusPuzzles;

namespace RoadTrip2017.Controllers
{
	public class BonusMap : MonoBehaviour
    {
		[SerializeField] private DialogOptions dialogOptions;
		[SerializeField] private DialogSettings dialogSettings;

		[SerializeField]
		private RoadTrip2017.Views.BonusMap bonusMapView;

		[SerializeField]
		PuzzleButton puzzleButtonPrefab;
		
		/// <summary>
		/// Largest number of items per container, used by CalcContainerSizes.
		/// </summary>
		[SerializeField]
		int maxContainerSize;

		[Header("Grid Layout Group")]
		[SerializeField]
		private RectOffset padding;
		[SerializeField]
		private Vector2 cellSize;
		[SerializeField]
		private Vector2 spacing;
		[SerializeField]
		private GridLayoutGroup.Corner startCorner;
		[SerializeField]
		private GridLayoutGroup.Axis startAxis;
		[SerializeField]
		private TextAnchor childAlignment;
		[SerializeField]
		private GridLayoutGroup.Constraint constraint;

		private int containersCount;
		/// <summary>
		/// Content positions per container index, read by GotoContainer.
		/// </summary>
		private readonly List<Vector3> positions = new List<Vector3>();
		private float scrollStartPosition;

		[Inject]
		private UserSettings userSettings;
		[Inject]
		private PlayerProfiles playerProfiles;
		[Inject]
		private ViewManager viewManager;
		[Inject]
		private GameManager gameManager;
		[Inject]
		private BonusPuzzles bonusPuzzles;
		[Inject]
		private MusicPlayer musicPlayer;
		[Inject]
		private SfxPlayer sfxPlayer;

		[SerializeField, HideInInspector]
		private List<PuzzleLevelInfo> puzzleLevels = new List<PuzzleLevelInfo>();
		[SerializeField, HideInInspector]
		private Sprite[] modeIcons = new Sprite[System.Enum.GetNames(typeof(PuzzleMode)).Length];

		public void Start() {
			gameManager.Map = "bonusMap";
			bonusPuzzles.Load();

			bonusMapView.OptionsButton.onClick.RemoveAllListeners();
			bonusMapView.OptionsButton.onClick.AddListener(OnOptionsButtonClicked);

			bonusMapView.HomeButton.onClick.RemoveAllListeners();
			bonusMapView.HomeButton.onClick.AddListener(OnHomeButtonClicked);

			// The grid component is added at runtime and then filled from the serialized layout
			// fields below.
			bonusMapView.Content.gameObject.AddComponent<GridLayoutGroup>();

			GridLayoutGroup gridLayoutGroup = bonusMapView.Content.gameObject.GetComponent<GridLayoutGroup>();

			gridLayoutGroup.cellSize = cellSize;
			gridLayoutGroup.constraint = constraint;
			gridLayoutGroup.childAlignment = childAlignment;
			gridLayoutGroup.spacing = spacing;
			gridLayoutGroup.padding = padding;
			gridLayoutGroup.startAxis = startAxis;
			gridLayoutGroup.startCorner = startCorner;

			for (int i = 0; i < puzzleLevels.Count; i++) {
				PuzzleLevelInfo puzzleLevel = puzzleLevels[i];
				PuzzleButton button = Instantiate(puzzleButtonPrefab);
				if (button != null) {
					button.transform.SetParent(bonusMapView.Content.transform, false);

					PuzzleMode mode = puzzleLevel.PuzzleMode;
					string resourcePath = puzzleLevel.ResourcePath;
					// Position of the mode within the enum's declared values, which matches the
					// modeIcons slot order.
					var iconIndex = System.Array.IndexOf(System.Enum.GetValues(mode.GetType()), mode);

					button.SetIsPlayed(bonusPuzzles.GetHasBeenPlayed(resourcePath));
					button.PuzzleMode = mode;
					button.Thumbnail.sprite = modeIcons[iconIndex];
					button.PuzzleName.text = I2.Loc.ScriptLocalization.Get(mode.ToString().ToUpper());

					button.PlayButton.onClick.RemoveAllListeners();
					button.PlayButton.onClick.AddListener(() => {
						PlaySfx("click");

						Debug.LogFormat("play {0} resourcePath {1}", mode, resourcePath);

						bonusMapView.IsInteractable = false;

						// The scroll position is saved before leaving so Start can restore it when
						// the map reloads.
						userSettings.BonusMapContainer = bonusMapView.Scroller.horizontalNormalizedPosition;
						userSettings.Save(playerProfiles.GetPlayerProfileDataPath());

						gameManager.LoadPuzzleMode(mode, resourcePath, () => gameManager.UnloadMap("bonusMap"));
					});
				}
			}

			// Width allows three rows: 7 levels with cell width 200 and spacing 20 give floor(220
			// * 7 / 3) = 513 plus 1 * 200 for the remainder, so 713.
			int marginalItems = puzzleLevels.Count%3;
			float width = Mathf.FloorToInt((cellSize.x + spacing.x) * puzzleLevels.Count/3) + marginalItems * cellSize.x;

			bonusMapView.Content.sizeDelta = new Vector2(width, bonusMapView.Content.sizeDelta.y);

			Debug.LogFormat("width {0}", width);

			bonusMapView.Scroller.horizontalNormalizedPosition = userSettings.BonusMapContainer;
		}

		private void UpdateButtons(int container) {
			bonusMapView.PrevButton.interactable = container > 0;
			bonusMapView.NextButton.interactable = container < containersCount - 1;
		}

		private void GotoContainer(int container) {
			bonusMapView.Content.localPosition = positions[container];
		}

		public int CurrentContainer() {
			var width = bonusMapView.ScrollRectRectTransform.rect.width;
			// Container index is the content's offset from scrollStartPosition in whole viewport
			// widths, rounded to the nearest.
			var current = Mathf.RoundToInt((bonusMapView.Content.localPosition.x - scrollStartPosition) / width);

			Debug.LogFormat("currentContainer {0}", current);

			return current;
		}

		/// <summary>
		/// Splits count into full containers plus a final remainder: maxContainerSize 6 and count
		/// 14 give 6, 6, 2; count 0 gives an empty list.
		/// </summary>
		private List<int> CalcContainerSizes(int count) {
			var list = new List<int>();

			var containerSize = maxContainerSize;

			while (count > 0) {
				list.Add(containerSize);
				count -= containerSize;
				if (count < containerSize) {
					containerSize = count;
				}
			}
			
			return list;
		}

		private void OnHomeButtonClicked() {
			PlaySfx("click");
			gameManager.LoadMap("map", () => gameManager.UnloadMap("bonusMap"));
		}

		private void OnOptionsButtonClicked() {
			bonusMapView.IsInteractable = false;
			
			dialogOptions
				.Load()
				.SetShowCreditsAndHelpButtons(false);
			// Button names are re-localized after the options dialog closes.
			dialogOptions.OnClose(options => {
				UpdateMap();
				bonusMapView.IsInteractable = true;
			});
			dialogOptions.Open();
		}

		private void UpdateMap() {
			var buttons = bonusMapView.Content.GetComponentsInChildren<PuzzleButton>();
			foreach (var button in buttons) {
				button.PuzzleName.text = I2.Loc.ScriptLocalization.Get(button.PuzzleMode.ToString().ToUpper());
			}
		}

		private void OnNextButtonClicked() {
			if (CurrentContainer() < containersCount - 1) {
				var container = CurrentContainer() + 1;

				GotoContainer(container);
				UpdateButtons(container);

				PlaySfx("click");
			}
		}

		private void OnPrevButtonClicked() {
			if (CurrentContainer() > 0) {
				var container = CurrentContainer() - 1;

				GotoContainer(container);
				UpdateButtons(container);

				PlaySfx("click");
			}
		}

		public void PlaySfx(string sfxId) {
			if (sfxPlayer != null) {
				sfxPlayer.Play(sfxId);
			}
		}
	}
}
