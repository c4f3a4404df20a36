/*
 * Holds inspector-assigned references to a welcome label and two buttons, exposing them through
 * read-only getters for other code to use.
 */
using RoadTrip2017.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace RoadTrip2017.Views
{
	public class Landing : UIManager
	{
		/// <summary>
		/// Unity fills these private fields through serialization; any left unassigned in the
		/// Inspector stays null.
		/// </summary>
		[SerializeField] private TextMeshProUGUI welcomeLabel;
		[SerializeField] private Button changePlayerButton;
		[SerializeField] private Button startButton;

		public TextMeshProUGUI WelcomeLabel { get { return welcomeLabel; } }
		public Button ChangePlayerButton { get { return changePlayerButton; } }
		public Button StartButton { get { return startButton; } }
	}
}
