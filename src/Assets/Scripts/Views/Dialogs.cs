/*
 * Shared dialog types: a yes/no result enum, DialogClosable, whose serialized close button runs
 * UIManager.Close, several subclasses that add nothing to DialogClosable, and plain dialogs that
 * expose their text fields and buttons for callers to fill and wire.
 */
using RoadTrip2017.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace RoadTrip2017.Views
{
	public enum DialogResult
	{
		Yes,
		No
	}

	public class DialogClosable : UIManager
	{
		[SerializeField] private Button closeButton;

		protected override void Awake()
		{
			base.Awake();
			// base.Awake runs first, so the CanvasGroup exists before any click can start Close.
			closeButton.onClick.AddListener(Close);
		}
	}

	public class DialogHowToPlayBase : DialogClosable
	{
	}

	public class DialogPuzzleComplete : DialogClosable
	{
	}

	public class DialogReshuffle : DialogClosable
	{
	}

	public class DialogNoMoreMoves : DialogClosable
	{
	}

	public class DialogCart : DialogClosable
	{
	}

	public class DialogNotification : DialogClosable
	{
		[SerializeField] private TextMeshProUGUI title;
		[SerializeField] private TextMeshProUGUI body;

		public TextMeshProUGUI Title { get { return title; } }
		public TextMeshProUGUI Body { get { return body; } }
	}

	public class DialogConfirmation : UIManager
	{
		[SerializeField] private TextMeshProUGUI title;
		[SerializeField] private TextMeshProUGUI body;
		[SerializeField] private Button yesButton;
		[SerializeField] private Button noButton;

		public TextMeshProUGUI Title { get { return title; } }
		public TextMeshProUGUI Body { get { return body; } }
		public Button YesButton { get { return yesButton; } }
		public Button NoButton { get { return noButton; } }
	}

	/// <summary>
	/// Like DialogConfirmation but with a third "later" button and no text fields; callers attach
	/// every handler.
	/// </summary>
	public class DialogRateUs : UIManager
	{
		[SerializeField] private Button yesButton;
		[SerializeField] private Button noButton;
		[SerializeField] private Button laterButton;

		public Button YesButton { get { return yesButton; } }
		public Button NoButton { get { return noButton; } }
		public Button LaterButton { get { return laterButton; } }
	}
}
