/*
 * Closable end-of-scene dialog that shows accuracy, bonus, score and time against the best values,
 * flags new records, and shows a row of special-item icons whose fill marks the ones found.
 * SetupSpecialItems creates the icons that ShowSpecialItemFound animates.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace RoadTrip2017.Views
{
	public class DialogSceneComplete : DialogClosable
	{
		[SerializeField] private RectTransform specialItems;
		[SerializeField] private Image specialItemPrefab;
		[SerializeField] private GameObject specialItemsUnlocked;
		[SerializeField] private TextMeshProUGUI accuracy;
		[SerializeField] private TextMeshProUGUI accuracyBonus;
		[SerializeField] private TextMeshProUGUI hintUsed;
		[SerializeField] private TextMeshProUGUI score;
		[SerializeField] private TextMeshProUGUI bestScore;
		[SerializeField] private GameObject newBestScore;
		[SerializeField] private TextMeshProUGUI time;
		[SerializeField] private TextMeshProUGUI bestTime;
		[SerializeField] private GameObject newBestTime;

		private readonly List<Image> items = new List<Image>();

		public TextMeshProUGUI AccuracyBonus { get { return accuracyBonus; } }
		public TextMeshProUGUI HintUsed { get { return hintUsed; } }

		protected override void Awake()
		{
			base.Awake();
			// Record badges stay hidden until UpdateValues turns them on.
			newBestScore.SetActive(false);
			newBestTime.SetActive(false);
		}

		public void SetupSpecialItems(int count, bool isOn, bool isUnlocked)
		{
			// Icons are only ever added, so a smaller count leaves the extra icons as they were.
			while (items.Count < count)
			{
				items.Add(Instantiate(specialItemPrefab, specialItems));
			}

			for (var i = 0; i < count; i++)
			{
				items[i].fillAmount = isOn ? 1f : 0f;
			}

			specialItemsUnlocked.SetActive(isUnlocked);
		}

		public void UpdateValues(float accuracy, int accuracyBonus, int score, int bestScore, float time, float bestTime,
			bool isNewBestScore, bool isNewBestTime, bool isHintUsed)
		{
			// {0:0} rounds to a whole percent, e.g. 87.6 shows "88%".
			this.accuracy.text = string.Format("{0:0}%", accuracy);
			// A used hint shows the bonus as "0"; otherwise 250 shows "+250".
			this.accuracyBonus.text = isHintUsed ? "0" : "+" + accuracyBonus;
			this.score.text = score.ToString();
			this.bestScore.text = bestScore.ToString();
			this.time.text = FormatTime(time);
			this.bestTime.text = FormatTime(bestTime);
			newBestScore.SetActive(isNewBestScore);
			newBestTime.SetActive(isNewBestTime);
		}

		public void ShowSpecialItemFound(int count)
		{
			// count is 1-based: 1 refills the first icon from empty, while 0 or a count past the
			// icon total does nothing.
			if (count > 0 && count <= items.Count)
			{
				items[count - 1].fillAmount = 0f;
				items[count - 1].DOFillAmount(1f, Duration);
			}
		}

		private static string FormatTime(float seconds)
		{
			// Minutes and two-digit seconds, e.g. 75.4 gives "1:15"; whole hours are not shown.
			return TimeSpan.FromSeconds(seconds).ToString(@"m\:ss");
		}
	}
}
