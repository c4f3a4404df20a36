/*
 * Views for the main map screen. Map fades itself in during Start and raises FadeInCompleteEvent
 * when the fade ends. It keeps its loading screen and progress image hidden until SetMapScreen
 * shows them, and either hides a lock over the bonus button at once or fades it away. SceneButton
 * exposes one scene entry's controls, and Finale opens itself on Start.
 */
using System;
using DG.Tweening;
using RoadTrip2017.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace RoadTrip2017.Views
{
	public class Map : UIManager
	{
		[SerializeField] private Image progress;
		[SerializeField] private Image loadingScreen;
		[SerializeField] private Button optionsButton;
		[SerializeField] private Button exitButton;
		[SerializeField] private Button bonusButton;
		[SerializeField] private Image bonusLock;
		[SerializeField] private Button shareButton;
		[SerializeField] private Button buyButton;
		[SerializeField] private RectTransform content;
		[SerializeField] private TextMeshProUGUI bonusCount;

		public event Action FadeInCompleteEvent;

		public Image Progress { get { return progress; } }
		public Button OptionsButton { get { return optionsButton; } }
		public Button ExitButton { get { return exitButton; } }
		public Button BonusButton { get { return bonusButton; } }
		public Button ShareButton { get { return shareButton; } }
		public Button BuyButton { get { return buyButton; } }
		public RectTransform Content { get { return content; } }
		public TextMeshProUGUI BonusCount { get { return bonusCount; } }

		protected override void Awake()
		{
			base.Awake();
			loadingScreen.gameObject.SetActive(false);
			progress.gameObject.SetActive(false);
		}

		private void Start()
		{
			// Passes UIManager's after-open event on as a parameterless event.
			AfterOpenEvent += view =>
			{
				if (FadeInCompleteEvent != null)
				{
					FadeInCompleteEvent();
				}
			};
			Open();
		}

		public void UnlockBonusPuzzles(bool animate, bool isUnlocked)
		{
			bonusButton.interactable = isUnlocked;
			// The button follows isUnlocked in both branches; only the lock image is handled
			// differently.
			if (animate && isUnlocked)
			{
				bonusLock.DOFade(0f, Duration).OnComplete(() => bonusLock.gameObject.SetActive(false));
			}
			else
			{
				bonusLock.gameObject.SetActive(!isUnlocked);
			}
		}

		public void SetMapScreen()
		{
			loadingScreen.gameObject.SetActive(true);
			progress.gameObject.SetActive(true);
		}
	}

	public class SceneButton : MonoBehaviour
	{
		[SerializeField] private TextMeshProUGUI sceneName;
		[SerializeField] private Image thumbnail;
		[SerializeField] private Image modeImage;
		[SerializeField] private Button playButton;
		[SerializeField] private TextMeshProUGUI shieldCount;

		public TextMeshProUGUI SceneName { get { return sceneName; } }
		public Image Thumbnail { get { return thumbnail; } }
		public Image ModeImage { get { return modeImage; } }
		public Button PlayButton { get { return playButton; } }

		public void SetIsLocked(bool isLocked)
		{
			playButton.interactable = !isLocked;
		}

		public void SetShieldCount(int count, int max)
		{
			// Shows count over max, e.g. 2 and 3 give "2/3".
			shieldCount.text = count + "/" + max;
		}
	}

	public class Finale : DialogClosable
	{
		private void Start()
		{
			// Opens itself in Start, so instantiating the prefab is enough to show it.
			Open();
		}
	}

	public class LevelComplete : UIManager
	{
	}
}
