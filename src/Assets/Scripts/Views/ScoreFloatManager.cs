/*
 * Spawns a floating "+score" label at a world position; the label rises by rise units while fading
 * out over duration and is then destroyed.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace RoadTrip2017.Views
{
	public class ScoreFloatManager : MonoBehaviour
	{
		[SerializeField] private TextMeshProUGUI scorePrefab;
		[SerializeField] private float rise = 60f;
		[SerializeField] private float duration = 1.5f;

		public void ShowScore(int score, Vector3 position)
		{
			var label = Instantiate(scorePrefab, transform);
			label.text = "+" + score;
			// Placed in world space, then moved relative to its local position.
			label.transform.position = position;
			label.transform.DOLocalMove(label.transform.localPosition + new Vector3(0f, rise, 0f), duration);
			label.DOFade(0f, duration).OnComplete(() => Destroy(label.gameObject));
		}
	}
}
