/*
 * Base controller for a mini-game that wires the view's options and skip buttons, fades the view
 * in, and sends the player back to the map when the puzzle is finished or skipped. Setup must run
 * first because it stores the view and pause callback that every other method uses. Opening the
 * options, skip-confirmation or completion dialog disables view input and invokes the pause
 * callback with false; closing it restores input and invokes the callback with true. ReturnToMap
 * records the outcome, updates bonus or level progress, then fades out, loads the map and unloads
 * the puzzle.
 */
using DG.Tweening;
using I2.Loc;
using RoadTrip2017.Audio;
using RoadTrip2017.Game;
using RoadTrip2017.User;
using RoadTrip2017.Views;
using System;
using UnityEngine;
using Zenject;

namespace RoadTrip2017.Controllers
{
    public abstract class MiniGameBase : MonoBehaviour
    {
        protected readonly System.Random random = new System.Random();
        [Inject]
        protected GameManager gameManager;
        [Inject]
        protected CacheSceneLevels cachedSceneLevels;
        [Inject]
        protected UserSettings userSettings;
        [Inject]
        protected PlayerProfiles playerProfiles;
        [Inject]
        protected ViewManager viewManager;
        [Inject]
        private BonusPuzzles bonusPuzzles;
        [Inject]
        protected SfxPlayer sfxPlayer;
        [InjectOptional]
        protected ScoreFloatManager scoreFloatManager;

        public bool IsPaused { get; set; }
        public bool IsCompleted { get; set; }

        [SerializeField]
        private DialogHowToPlayBase dialogHowToPlay;

        [SerializeField]
        protected DialogPuzzleComplete dialogPuzzleComplete;

        [SerializeField]
        private DialogOptions dialogOptions;

        [SerializeField]
        private DialogSettings dialogSettings;

        [SerializeField]
        private DialogConfirmation dialogConfirmation;

        /// <summary>
        /// Passed to the view's skip timer; the skip button becomes clickable only when that timer
        /// completes.
        /// </summary>
        [SerializeField, Range(0f, 300f)]
        private float skipDuration;

        [SerializeField, Range(0f, 1f)]
        private float fadeInDuration;

        [SerializeField, Range(0f, 1f)]
        private float fadeOutDuration;

        protected abstract void OnFadeInComplete();
        
        private Views.MiniGameBase viewBase;

        private Action<bool> onPauseAction;

        protected string sceneName;

        /// <summary>
        /// Null until StartSkipTimer runs, and set back to null when the timer completes, so
        /// PauseSkipTimer ignores a timer that has already finished.
        /// </summary>
        private Tweener skipTimer;
        #region public methods

        public void Setup(Views.MiniGameBase miniGameView, Action onFadeInComplete, Action<bool> onPause)
        {
            viewBase = miniGameView;
            onPauseAction = onPause;

            // Clears the skip flag so a skip from an earlier puzzle does not carry over into this
            // one.
            if (gameManager != null)
            {
                gameManager.IsPuzzleSkipped = false;
            }

            // bind events
            miniGameView.OptionsButton.onClick.RemoveAllListeners();
            // Existing listeners are removed first so that calling Setup again on the same view
            // does not attach each handler twice.
            miniGameView.OptionsButton.onClick.AddListener(OnOptionsButtonClicked);

            miniGameView.SkipButton.onClick.RemoveAllListeners();
            miniGameView.SkipButton.onClick.AddListener(OnSkipButtonClicked);

            // prepare the view
            miniGameView.OptionsButton.interactable = false;
            // The skip button stays disabled after the fade-in as well; in this class only the
            // skip timer's completion enables it.
            miniGameView.SkipButton.interactable = false;
            miniGameView.IsInteractable = false;
            // Input is enabled and the overlay hidden only after the fade finishes, and only then
            // is the caller's callback invoked.
            miniGameView.FadeIn(fadeInDuration).OnComplete(() =>
            {
                miniGameView.Overlay.gameObject.SetActive(false);
                miniGameView.IsInteractable = true;
                miniGameView.OptionsButton.interactable = true;
                onFadeInComplete();
            });
        }

        public void StartSkipTimer()
        {
            // Uses the view stored by Setup, so Setup must be called first.
            skipTimer = viewBase.StartSkipTimer(skipDuration).OnComplete(() => 
                {
                    viewBase.SkipButton.interactable = true;
                    skipTimer = null;
                });
        }
        #endregion
        #region private methods
        private void PauseSkipTimer(bool isPaused)
        {
            if (skipTimer == null)
                return;

            // A finished or killed tween reports inactive, and Pause or Play is then skipped.
            if (skipTimer.IsActive())
            {
                if (isPaused)
                {
                    skipTimer.Pause();
                }
                else
                {
                    skipTimer.Play();
                }
            }
        }
        #endregion
        #region event callbacks
        /// <summary>
        /// Answering Yes leaves with wasSkipped set to true; any other result restores input and
        /// invokes the pause callback with true.
        /// </summary>
        private void OnSkipButtonClicked()
        {
            PlaySfx("click");
            viewBase.IsInteractable = false;
            onPauseAction.Invoke(false);
            dialogConfirmation
                .Load()
                .SetTitle(viewBase.TitleText.text)
                .SetBody(ScriptLocalization.Get("SKIP_PUZZLE"))
                .OnClose(dialog =>
                {
                    if (dialog.Result == DialogResult.Yes)
                    {
                        ReturnToMap(true);
                    }
                    else
                    {
                        viewBase.IsInteractable = true;
                        onPauseAction.Invoke(true);
                    }
                });

            dialogConfirmation.Open();
        }

        private void OnOptionsButtonClicked()
        {
            // The skip timer is paused while the options dialog is open and resumed when it
            // closes, so time spent there does not count toward enabling skip.
            PauseSkipTimer(true);
            onPauseAction.Invoke(false);
            viewBase.IsInteractable = false;
            dialogOptions.Load().SetShowCreditsAndHelpButtons(false);
            dialogOptions.OnClose(options =>
            {
                viewBase.IsInteractable = true;
                onPauseAction.Invoke(true);
                PauseSkipTimer(false);
            });
            dialogOptions.Open();
        }

        /// <summary>
        /// On the bonus map, only puzzles that were not skipped are marked played, keyed by the
        /// resource path. On other maps, mode completion is reported whenever a scene name is set,
        /// whether the puzzle was skipped or not.
        /// </summary>
        protected void ReturnToMap(bool wasSkipped = false)
        {
            gameManager.IsPuzzleSkipped = wasSkipped;

            if (gameManager.Map.Equals("bonusMap"))
            {
                if (!wasSkipped)
                {
                    bonusPuzzles.SetPlayed(gameManager.ResourcePath);
                }
            }
            else if (!string.IsNullOrEmpty(sceneName) && cachedSceneLevels != null)
            {
                cachedSceneLevels.OnGameModeComplete(sceneName, playerProfiles.GetPlayerProfileDataPath());
            }

            // Stops this component's running coroutines before the fade-out.
            StopAllCoroutines();
            viewBase.FadeOut(fadeOutDuration)
                .OnComplete(() =>
                {
                    if (gameManager != null)
                    {
                        // The map is loaded first, and the puzzle is unloaded only in the load
                        // callback.
                        gameManager.LoadMap(gameManager.Map, () =>
                        {
                            gameManager.UnloadPuzzleGame();
                        });
                    }
                });
        }

        #endregion

        public void ShowPuzzleCompleteDialog()
        {
            PauseSkipTimer(true);
            onPauseAction.Invoke(false);
            viewBase.IsInteractable = false;

            dialogPuzzleComplete.Load();
            // Closing the completion dialog always returns to the map as a completed, not skipped,
            // puzzle.
            dialogPuzzleComplete.OnClose(dialog => ReturnToMap(false));
            dialogPuzzleComplete.Open();
        }

        public void ShowHowToPlayDialog(Action onBeforeOpen, Action onAfterClose)
        {
            // When the dialog cannot be shown, onBeforeOpen is not called, but onAfterClose still
            // runs so the caller's flow continues.
            if (dialogHowToPlay.GetCanShow())
            {
                onBeforeOpen();
                dialogHowToPlay.Load();
                dialogHowToPlay.OnClose(dialog =>
                {
                    onAfterClose();
                });

                dialogHowToPlay.Open();
            }
            else
            {
                onAfterClose();
            }
        }

        public void PlayOnly(string sfxId)
        {
            // Each sound helper does nothing when no SfxPlayer was injected.
            if (sfxPlayer != null)
            {
                sfxPlayer.PlayOnly(sfxId);
            }
        }

        public void PlaySfx(string sfxId)
        {
            if (sfxPlayer != null)
            {
                sfxPlayer.Play(sfxId);
            }
        }

        public void PlaySfx(string sfxId, float delay)
        {
            if (sfxPlayer != null)
            {
                sfxPlayer.PlayDelayed(sfxId, delay);
            }
        }
    }
}
