/*
 * A clickable mahjong tile that toggles its selection only when it is active, interactable and
 * free, and raises SelectedEvent after each toggle. Its shadow, face, selection and hint sprites
 * are stacked by sorting order around the face. A match marks the tile inactive, fades its face
 * out and then destroys the object. IsFree is written by TilesBase.UpdateFreeTiles.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

namespace RoadTrip2017.MiniGames.Mahjong
{
	public class Tile : MonoBehaviour, IPointerClickHandler
	{
		[SerializeField]
		private SpriteRenderer face;

		[SerializeField]
		private SpriteRenderer shadow;

		[SerializeField]
		private SpriteRenderer selected;

		[SerializeField]
		private SpriteRenderer hint;

		[SerializeField]
		private float fadeDuration;

		private int index;

		public event Action<Tile> SelectedEvent;

		public int Index
		{
			get { return index; }
			// Renames the GameObject to match, e.g. index 7 gives "Tile7".
			set
			{
				index = value;
				gameObject.name = "Tile" + value;
			}
		}

		public TilePosition Position { get; set; }
		public Vector3 GridPosition { get; set; }
		public TileSet TileSet { get; set; }
		public int Value { get; set; }
		public bool IsActive { get; set; }
		public bool IsInteractable { get; set; }
		public bool IsFree { get; set; }
		public bool IsSelected { get; private set; }
		public int Order { get { return face.sortingOrder; } }

		private void Awake()
		{
			selected.gameObject.SetActive(false);
			hint.gameObject.SetActive(false);
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			if(!IsActive || !IsInteractable || !IsFree)
			{
				return;
			}

			// The event fires on deselect as well as select; handlers read IsSelected to tell
			// which.
			SetIsSelected(!IsSelected);

			if(SelectedEvent != null)
			{
				SelectedEvent(this);
			}
		}

		public void SetIsSelected(bool isSelected)
		{
			IsSelected = isSelected;
			selected.gameObject.SetActive(isSelected);
		}

		public void UpdateTileFace()
		{
			// Loads from a Resources folder by set name and value, e.g. a set named A with Value 3
			// loads "Mahjong/A_3".
			face.sprite = Resources.Load<Sprite>(string.Format("Mahjong/{0}_{1}", TileSet.Name, Value));
		}

		public void UpdateOrder(int order)
		{
			// Each tile takes three sorting orders, e.g. order 10 puts the shadow at 9, the face
			// at 10 and both overlays at 11.
			shadow.sortingOrder = order - 1;
			face.sortingOrder = order;
			selected.sortingOrder = hint.sortingOrder = order + 1;
		}

		public void ShowShadow(bool isShown)
		{
			shadow.gameObject.SetActive(isShown);
		}

		public void EnableHint(bool isEnabled)
		{
			hint.gameObject.SetActive(isEnabled);
		}

		public void ClearHighlight()
		{
			SetIsSelected(false);
			EnableHint(false);
		}

		public void OnPause(bool isPaused)
		{
			face.gameObject.SetActive(!isPaused);
		}

		public void OnMatched()
		{
			// Cleared before the fade starts, so clicks during the fade are ignored.
			IsActive = false;
			StartCoroutine(FadeOut());
		}

		private IEnumerator FadeOut()
		{
			// Alpha falls linearly, e.g. it is 0.5 at half of fadeDuration; with a fadeDuration of
			// 0 the loop is skipped and the object is destroyed at once.
			for(var time = 0f; time < fadeDuration; time += Time.deltaTime)
			{
				face.color = new Color(1f, 1f, 1f, 1f - time / fadeDuration);
				yield return null;
			}

			Destroy(gameObject);
		}
	}
}
