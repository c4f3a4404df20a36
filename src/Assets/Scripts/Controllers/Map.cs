/*
 * Builds and runs the main map screen, with one play button per scene, a loading bar and the
 * options, bonus and share controls. Start creates a button for each entry in mapInfos and wires
 * every click handler. Each button is then filled from the cached per-scene data: the shield count
 * and the game-mode icon. When the map has faded in, the finale may be shown; closing it unlocks
 * the bonus puzzles and saves that choice. Closing the options dialog calls UpdateMap, which
 * refreshes the existing buttons by matching their names.
 */
using I2.Loc;
using RoadTrip2017.Audio;
using RoadTrip2017.Game;
using RoadTrip2017.UI;
using RoadTrip2017.User;
using RoadTrip2017.Views;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace RoadTrip2017.Controllers
{
    public class Map : MonoBehaviour
    {
        [Inject] UserSettings userSettings;
        [Inject] PlayerProfiles playerProfiles;
        [Inject] ViewManager viewManager;
        [Inject] GameManager gameManager;
        [Inject] CacheSceneLevels cachedSceneLevels;
        [Inject] MusicPlayer musicPlayer;
        [Inject] SfxPlayer sfxPlayer;
        /// <summary>
        /// Edited through a custom inspector. Each entry's Name becomes both its button's
        /// GameObject name and the scene passed to LoadGameMode, so UpdateMap can find buttons only
        /// if these names are unique.
        /// </summary>
        [SerializeField] [HideInInspector] List<MapInfo> mapInfos = new List<MapInfo>();
        /// <summary>
        /// Holds one slot per GameMode name and is indexed by the cast mode value. For example,
        /// with three modes the array has length 3 and takes indices 0 to 2.
        /// </summary>
        [SerializeField] [HideInInspector] Sprite[] modeIcons = new Sprite[System.Enum.GetNames(typeof(GameMode)).Length];

        [SerializeField] RateUs rateUs;
        [SerializeField] bool showCheats = false;

        [SerializeField] DialogSettings dialogSettings;
        [SerializeField] DialogOptions dialogOptions;
        [SerializeField] DialogCart dialogCart;
        [SerializeField] DialogNotification dialogNotification;

        [SerializeField] Finale finalePrefab;
        [SerializeField] LevelComplete levelCompletePrefab;
        [SerializeField] Views.Map mapView;

        [SerializeField] SceneButton sceneButtonPrefab;

        private int cheatSceneIndex = 0;

        public void OnDestroy()
        {
            // Detaches from the injected game manager, so it no longer calls OnAsyncLoading on
            // this object after the object is destroyed.
            gameManager.AsyncLoadingEvent -= OnAsyncLoading;
        }

        public void Start()
        {
            gameManager.Map = "map";
            // Removing the handler before adding it keeps it attached only once, even if Start
            // runs again.
            gameManager.AsyncLoadingEvent -= OnAsyncLoading;
            gameManager.AsyncLoadingEvent += OnAsyncLoading;
            // The bar starts empty and is then driven by OnAsyncLoading while a scene loads.
            mapView.Progress.fillAmount = 0f;

            mapView.OptionsButton.onClick.RemoveAllListeners();
            mapView.OptionsButton.onClick.AddListener(OnOptionsButtonClicked);
            mapView.ExitButton.onClick.RemoveAllListeners();
            mapView.ExitButton.onClick.AddListener(Application.Quit);

            mapView.BonusButton.onClick.RemoveAllListeners();
            mapView.BonusButton.onClick.AddListener(OnBonusButtonClicked);

            mapView.ShareButton.onClick.AddListener(ShowFinale);

            mapView.FadeInCompleteEvent -= OnMapFadeInComplete;
            mapView.FadeInCompleteEvent += OnMapFadeInComplete;

            // The first argument is false here and true in UnlockBonusPuzzles. That call is the
            // only one made right after the player unlocks the bonus puzzles.
            mapView.UnlockBonusPuzzles(false, GetIsBonusPuzzlesUnlocked());
            bool hasFullGameUnlock = GetHasFullGameUnlock();
            mapView.BuyButton.gameObject.SetActive(!hasFullGameUnlock);

            foreach (MapInfo mapInfo in mapInfos)
            {
                SceneButton sceneButton = Instantiate(sceneButtonPrefab, Vector3.zero, Quaternion.identity);
                if (sceneButton != null)
                {
                    sceneButton.transform.SetParent(mapView.Content, false);

                    // sceneName is declared inside the loop, so each click lambda keeps its own
                    // scene name rather than the last one.
                    string sceneName = mapInfo.Name;
                    Sprite thumbnail = mapInfo.ThumbSprite;
                    string text = ScriptLocalization.Get(mapInfo.TextId);
                    sceneButton.name = sceneName;
                    sceneButton.SceneName.text = text;
                    sceneButton.Thumbnail.sprite = thumbnail;
                    sceneButton.PlayButton.onClick.RemoveAllListeners();
                    sceneButton.PlayButton.onClick.AddListener(() =>
                    {
                        PlaySfx("click");
                        // Blocks further map input until the load replaces the map. Settings are
                        // saved before loading so nothing is lost when the map is unloaded.
                        mapView.IsInteractable = false;
                        mapView.SetMapScreen();
                        userSettings.Save(playerProfiles.GetPlayerProfileDataPath());
                        gameManager.LoadGameMode(sceneName, () =>
                        {
                            // The map is unloaded only in the completion callback, so it stays
                            // visible under the progress bar until the new scene is ready.
                            gameManager.UnloadMap("map");
                        });
                    });

                    UpdateSceneButton(sceneButton, mapInfo, hasFullGameUnlock);
                }
            }

            UpdateTotalCount();
        }

        private bool GetHasFullGameUnlock()
        {
            // Returns true, so the buy button is hidden and the bonus unlock depends only on the
            // user setting.
            return true;
        }

        private void OnAsyncLoading(float progress)
        {
            mapView.Progress.fillAmount = progress;
        }

        private bool GetIsBonusPuzzlesUnlocked()
        {
            // Both the full-game unlock and the saved bonus flag must be true.
            return GetHasFullGameUnlock() && userSettings.IsBonusPuzzlesUnlocked;
        }

        private void OnBonusButtonClicked()
        {
            PlaySfx("click");
            // Loads the bonus map first and unloads this map only after that load completes.
            gameManager.LoadMap("bonusMap", () =>
            {
                gameManager.UnloadMap("map");
            });
        }

        private void OnLevelCompleteClose(UIManager uiManager)
        {
            mapView.IsInteractable = true;
        }

        private void ShowFinale()
        {
            // Without a prefab there is no finale, so the map stays interactable and the bonus is
            // not unlocked through this path.
            if (finalePrefab == null)
            {
                return;
            }

            mapView.IsInteractable = false;
            Finale finale = Instantiate(finalePrefab);
            if (finale != null)
            {
                finale.transform.SetParent(viewManager.transform, false);
                // Removing before adding keeps one handler on the new instance.
                finale.AfterCloseEvent -= OnFinaleClose;
                finale.AfterCloseEvent += OnFinaleClose;
                PlaySfx("dialog_puzzle_complete");
            }
        }

        private void OnFinaleClose(UIManager uiManager)
        {
            // Runs before input is restored. It persists the unlock, so OnMapFadeInComplete will
            // not show the finale again.
            UnlockBonusPuzzles();
            mapView.IsInteractable = true;
        }

        private void UnlockBonusPuzzles()
        {
            userSettings.IsBonusPuzzlesUnlocked = true;
            userSettings.Save(playerProfiles.GetPlayerProfileDataPath());
            mapView.UnlockBonusPuzzles(true, true);
            sfxPlayer.Play("unlock");
        }

        private void OnMapFadeInComplete()
        {
            // The finale appears once every special item is collected and the bonus is still
            // locked.
            if (!userSettings.IsBonusPuzzlesUnlocked && cachedSceneLevels.GetTotalNumSpecialItems() >= cachedSceneLevels.GetMaxSpecialItems())
            {
                ShowFinale();
            }

            if (rateUs != null)
            {
                rateUs.AskForReview(gameManager.IsFromLaunch, gameManager.IsPuzzleSkipped);
            }

            // Cleared after the review prompt, so only the first map visit after launch is
            // reported as coming from launch.
            gameManager.IsFromLaunch = false;
        }

        private void AddSpecialItem()
        {
            // Adds one item to the first scene, in mapInfos order, that is below the cap, then
            // stops. For example, with a cap of 3 and counts 3 and 2, only the second scene moves
            // to 3 and is saved. If every scene is full, nothing changes.
            foreach (MapInfo mapInfo in mapInfos)
            {
                string sceneName = mapInfo.Name;
                int numSpecialItems = cachedSceneLevels.GetNumSpecialItems(sceneName);
                if (numSpecialItems < userSettings.MaxSpecialItems)
                {
                    cachedSceneLevels.SetNumSpecialItems(sceneName, numSpecialItems + 1);
                    cachedSceneLevels.Save(sceneName, playerProfiles.GetPlayerProfileDataPath());
                    break;
                }
            }
        }

        private void UpdateSceneButton(SceneButton sceneButton, MapInfo mapInfo, bool hasFullGameUnlock)
        {
            string sceneName = mapInfo.Name;
            string text = ScriptLocalization.Get(mapInfo.TextId);
            sceneButton.SceneName.text = text;
            sceneButton.SetIsLocked(false);
            sceneButton.SetShieldCount(cachedSceneLevels.GetNumSpecialItems(sceneName), userSettings.MaxSpecialItems);
            // The stored game mode of the scene selects its icon. A mode value outside the array
            // length would throw.
            sceneButton.ModeImage.sprite = modeIcons[(int)cachedSceneLevels.GetGameMode(sceneName)];
        }

        private void UpdateMap()
        {
            bool hasFullGameUnlock = GetHasFullGameUnlock();
            // Reuses the buttons made in Start instead of creating new ones.
            SceneButton[] sceneButtons = mapView.Content.GetComponentsInChildren<SceneButton>();
            mapView.BuyButton.gameObject.SetActive(!hasFullGameUnlock);

            foreach (MapInfo mapInfo in mapInfos)
            {
                // SingleOrDefault throws if two buttons share a name, and returns null when no
                // button matches. In the null case the entry is skipped.
                SceneButton sceneButton = sceneButtons.SingleOrDefault(button => button.name.Equals(mapInfo.Name));
                if (sceneButton != null)
                {
                    UpdateSceneButton(sceneButton, mapInfo, hasFullGameUnlock);
                }
            }

            mapView.UnlockBonusPuzzles(false, GetIsBonusPuzzlesUnlocked());
            UpdateTotalCount();
        }

        private void UpdateTotalCount()
        {
            // Fills the localized BONUS_GAMES_COUNT format with the collected total and the
            // maximum.
            mapView.BonusCount.text = string.Format(ScriptLocalization.Get("BONUS_GAMES_COUNT"), cachedSceneLevels.GetTotalNumSpecialItems(), cachedSceneLevels.GetMaxSpecialItems());
        }

        private void OnOptionsButtonClicked()
        {            
            mapView.IsInteractable = false;
            dialogOptions.Load();
            dialogOptions.SetShowCreditsAndHelpButtons(true);
            // Sets the callback that restores input and refreshes the map when the dialog closes.
            dialogOptions.OnClose(OnDialogOptionsClose);
            dialogOptions.Open();
        }

        private void OnDialogSettingsClose(DialogSettings dialog)
        {
            mapView.IsInteractable = true;
            UpdateMap();
        }

        private void OnDialogOptionsClose(DialogOptions dialog)
        {
            mapView.IsInteractable = true;
            // Refreshing here picks up any setting changed in the dialog, such as the unlock state
            // and the counts.
            UpdateMap();
        }

        public void PlaySfx(string sfxId)
        {
            // Sounds are skipped when no player was injected.
            if (sfxPlayer != null)
            {
                sfxPlayer.Play(sfxId);
            }
        }
    }
}
