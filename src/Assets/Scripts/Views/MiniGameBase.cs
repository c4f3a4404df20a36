/*
 * Base view for mini-games, plus the screens of three of them. MiniGameBase localises its title
 * from the concrete class name and returns tweens for its black overlay fades and its skip-timer
 * fill, so callers can wait on them or chain them. BlockSlide shows a move count and an exit
 * light. Mahjong shows its counters with an optional fade-in, and PopupMatch3 opens as a coroutine
 * that finishes when its fade-in is done.
 */
using System.Collections;
using DG.Tweening;
using I2.Loc;
using RoadTrip2017.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace RoadTrip2017.Views
{
	public abstract class MiniGameBase : UIManager
	{
		[SerializeField] private Button optionsButton;
		[SerializeField] private Button skipButton;
		[SerializeField] private Image skipTimer;
		[SerializeField] private TextMeshProUGUI titleText;
		[SerializeField] private Image overlay;

		public Button OptionsButton { get { return optionsButton; } }
		public Button SkipButton { get { return skipButton; } }
		public TextMeshProUGUI TitleText { get { return titleText; } }
		public Image Overlay { get { return overlay; } }

		protected override void Awake()
		{
			base.Awake();
			// The key is the runtime type name in upper case, e.g. a BlockSlide view looks up
			// "BLOCKSLIDE".
			titleText.text = ScriptLocalization.Get(GetType().Name.ToUpper());
			skipTimer.fillAmount = 0f;
		}

		public Tweener FadeIn(float duration)
		{
			// Fading in takes the overlay from opaque black to transparent; FadeOut does the
			// reverse.
			return Fade(1f, 0f, duration);
		}

		public Tweener FadeOut(float duration)
		{
			return Fade(0f, 1f, duration);
		}

		private Tweener Fade(float from, float to, float duration)
		{
			// The start alpha is set directly, so each fade begins from a known value whatever the
			// overlay showed before.
			overlay.gameObject.SetActive(true);
			overlay.color = new Color(0f, 0f, 0f, from);
			return overlay.DOFade(to, duration);
		}

		public Tweener StartSkipTimer(float duration)
		{
			skipTimer.fillAmount = 0f;
			return skipTimer.DOFillAmount(1f, duration);
		}
	}

	public class BlockSlide : MiniGameBase
	{
		[SerializeField] private Button hintButton;
		[SerializeField] private Button restartButton;
		[SerializeField] private Image lightImage;
		[SerializeField] private TextMeshProUGUI movesText;

		public Button HintButton { get { return hintButton; } }
		public Button RestartButton { get { return restartButton; } }
		public Image LightImage { get { return lightImage; } }

		protected override void Awake()
		{
			base.Awake();
			ShowMoves(0);
			ShowExitOpen(false);
		}

		public void ShowMoves(int moves)
		{
			movesText.text = moves.ToString();
		}

		public void ShowExitOpen(bool isOpen)
		{
			lightImage.color = isOpen ? new Color(0f, 1f, 0f) : new Color(1f, 0f, 0f);
		}
	}

	public class Mahjong : MiniGameBase
	{
		[SerializeField] private Button hintButton;
		[SerializeField] private TextMeshProUGUI scoreText;
		[SerializeField] private TextMeshProUGUI matchesText;
		[SerializeField] private TextMeshProUGUI tilesText;

		public Button HintButton { get { return hintButton; } }

		protected override void Awake()
		{
			base.Awake();
			ShowScore(0, false);
		}

		public void ShowScore(int score, bool animate)
		{
			Show(scoreText, score, animate);
		}

		public void ShowMatches(int matches, bool animate)
		{
			Show(matchesText, matches, animate);
		}

		public void ShowTilesRemain(int tiles, bool animate)
		{
			Show(tilesText, tiles, animate);
		}

		private void Show(TextMeshProUGUI label, int value, bool animate)
		{
			label.text = value.ToString();
			if (animate)
			{
				// The new value appears at once while the label fades from transparent to opaque;
				// -1 keeps the tween's duration.
				label.DOFade(1f, Duration).ChangeStartValue(0f, -1f);
			}
		}
	}

	public class PopupMatch3 : UIManager
	{
		[SerializeField] private TextMeshProUGUI message;

		public RectTransform RectTransform { get { return (RectTransform)transform; } }

		public IEnumerator Open(string text)
		{
			message.text = text;
			var isShown = false;
			AfterOpenEvent += popup => isShown = true;
			Open();
			// Waits frame by frame until the base fade-in raises AfterOpenEvent, so a caller that
			// yields on this coroutine resumes only once the popup is fully shown.
			while (!isShown)
			{
				yield return null;
			}
		}
	}
}
