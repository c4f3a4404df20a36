/*
 * Player-selection list. The view exposes its buttons and the scroll content, and places Player
 * rows at fixed-height slots. Each Player row raises select, delete and edited events, and its
 * name field is editable only in edit mode.
 */
using System;
using System.Collections;
using RoadTrip2017.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace RoadTrip2017.Views
{
	public class DialogSelectPlayer : UIManager
	{
		/// <summary>
		/// Each row occupies CellHeight plus the layout group's spacing in both GotoPosition and
		/// LayoutCells.
		/// </summary>
		public const float CellHeight = 100f;

		[SerializeField] private Button createNewPlayerButton;
		[SerializeField] private Button selectPlayerButton;
		[SerializeField] private RectTransform content;

		public Button CreateNewPlayerButton { get { return createNewPlayerButton; } }
		public Button SelectPlayerButton { get { return selectPlayerButton; } }
		public RectTransform Content { get { return content; } }

		protected override void Awake()
		{
			base.Awake();
			// Adds a VerticalLayoutGroup when missing, because GotoPosition and LayoutCells read
			// its spacing and padding.
			if (content.GetComponent<VerticalLayoutGroup>() == null)
			{
				content.gameObject.AddComponent<VerticalLayoutGroup>();
			}
		}

		/// <summary>
		/// Scrolls the content so that row index sits at the top. With spacing 10, index 3 gives a
		/// y of 3 × 110 = 330.
		/// </summary>
		public void GotoPosition(int index)
		{
			var layout = content.GetComponent<VerticalLayoutGroup>();
			content.anchoredPosition = new Vector2(content.anchoredPosition.x, index * (CellHeight + layout.spacing));
		}

		public void SetPositions()
		{
			StartCoroutine(LayoutCells());
		}

		private IEnumerator LayoutCells()
		{
			// cells destroyed this frame are gone only at its end
			yield return null;
			var layout = content.GetComponent<VerticalLayoutGroup>();
			// Only active Player components are returned, in hierarchy order, which sets each
			// row's slot.
			var cells = content.GetComponentsInChildren<Player>();
			for (var i = 0; i < cells.Length; i++)
			{
				((RectTransform)cells[i].transform).anchoredPosition = new Vector2(0f, -(layout.padding.top + i * (CellHeight + layout.spacing)));
			}
		}
	}

	public class Player : MonoBehaviour, IPointerClickHandler
	{
		public enum Mode
		{
			Normal,
			Edit
		}

		[SerializeField] private TMP_InputField playerName;
		[SerializeField] private Image highlight;
		[SerializeField] private Button editButton;
		[SerializeField] private Button deleteButton;

		/// <summary>
		/// Backing field for CurrentMode; set it through the property so the name field's
		/// interactable state stays in step.
		/// </summary>
		private Mode mode;

		public event Action<Player> SelectEvent;
		public event Action<Player> DeleteEvent;
		public event Action<Player> EditedEvent;

		public string Id { get; set; }
		public TMP_InputField PlayerName { get { return playerName; } }
		public bool IsSelected { get; private set; }

		public Mode CurrentMode
		{
			get { return mode; }
			set
			{
				mode = value;
				// The name field accepts input only in Edit mode.
				playerName.interactable = mode == Mode.Edit;
			}
		}

		private void Awake()
		{
			// Rows start in Normal mode and unhighlighted.
			CurrentMode = Mode.Normal;
			ShowSelected(false);
			editButton.onClick.AddListener(() => CurrentMode = Mode.Edit);
			deleteButton.onClick.AddListener(() => Raise(DeleteEvent));
			// When editing ends, the typed text becomes the GameObject's name (Object.name, not
			// Id), EditedEvent is raised, and the row returns to Normal mode.
			playerName.onEndEdit.AddListener(text =>
			{
				name = text;
				Raise(EditedEvent);
				CurrentMode = Mode.Normal;
			});
		}

		/// <summary>
		/// A click anywhere on the row raises SelectEvent. Highlighting is left to whoever handles
		/// it, through ShowSelected.
		/// </summary>
		public void OnPointerClick(PointerEventData eventData)
		{
			Raise(SelectEvent);
		}

		/// <summary>
		/// Changes only the flag and the highlight, and raises no event.
		/// </summary>
		public void ShowSelected(bool isSelected)
		{
			IsSelected = isSelected;
			highlight.gameObject.SetActive(isSelected);
		}

		public void SetEnableDelete(bool isEnabled)
		{
			deleteButton.gameObject.SetActive(isEnabled);
		}

		/// <summary>
		/// Skips the call when the event has no subscribers.
		/// </summary>
		private void Raise(Action<Player> playerEvent)
		{
			if (playerEvent != null)
			{
				playerEvent(this);
			}
		}
	}
}
