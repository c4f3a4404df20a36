/*
 * Views for the bonus puzzle screen: BonusMap exposes its navigation buttons and scroll area, and
 * PuzzleButton exposes one puzzle entry's thumbnail, name, play button and played marker. Neither
 * class adds listeners itself; callers attach them through the exposed properties.
 */
using RoadTrip2017.Game;
using RoadTrip2017.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace RoadTrip2017.Views
{
	public class BonusMap : UIManager
	{
		[SerializeField] private Button optionsButton;
		[SerializeField] private Button homeButton;
		[SerializeField] private Button prevButton;
		[SerializeField] private Button nextButton;
		[SerializeField] private ScrollRect scroller;
		[SerializeField] private RectTransform content;

		public Button OptionsButton { get { return optionsButton; } }
		public Button HomeButton { get { return homeButton; } }
		public Button PrevButton { get { return prevButton; } }
		public Button NextButton { get { return nextButton; } }
		public ScrollRect Scroller { get { return scroller; } }
		/// <summary>
		/// A plain cast of the scroll view's transform, which throws if that transform is not a
		/// RectTransform.
		/// </summary>
		public RectTransform ScrollRectRectTransform { get { return (RectTransform)scroller.transform; } }
		public RectTransform Content { get { return content; } }
	}

	public class PuzzleButton : MonoBehaviour
	{
		[SerializeField] private Image thumbnail;
		[SerializeField] private TextMeshProUGUI puzzleName;
		[SerializeField] private Button playButton;
		[SerializeField] private GameObject playedMark;

		public PuzzleMode PuzzleMode { get; set; }
		public Image Thumbnail { get { return thumbnail; } }
		public TextMeshProUGUI PuzzleName { get { return puzzleName; } }
		public Button PlayButton { get { return playButton; } }

		public void SetIsPlayed(bool isPlayed)
		{
			playedMark.SetActive(isPlayed);
		}
	}
}
