/*
 * Represents a grid block in a UI sliding puzzle that the player moves by dragging. Awake sizes a
 * 2D collider to the block's cell footprint. A finished drag is turned into one of four directions
 * and reported through DragEvent, together with a physics ray cast from the block toward that
 * side. The listener decides whether and where to go and calls Move, which tweens the anchored
 * position and then runs the given callback and the OnMoved hook. While ReparentShadow has moved
 * the shadow under the grid, Update keeps it following the block. Reset snaps the block into
 * place, ends any running tween and puts the shadow back under the block.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

namespace RoadTrip2017.MiniGames.BlockSlide
{
	public class Block : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		[SerializeField]
		private int width;

		[SerializeField]
		private int height;

		[SerializeField]
		private Vector2 cellSize;

		[SerializeField]
		private RectTransform shadow;

		private BoxCollider2D box;
		private Vector2 shadowOffset;
		private Vector2 drag;
		private Tween tween;
		private Action onMoved;

		public event Action<Block, Vector2, RaycastHit2D> DragEvent;

		public int Row { get; set; }
		public int Col { get; set; }
		public int Width { get { return width; } }
		public int Height { get { return height; } }
		/// <summary>
		/// These are the last row and column covered, inclusive: a block at Row 2 with height 3
		/// gives Row2 = 4.
		/// </summary>
		public int Row2 { get { return Row + height - 1; } }
		public int Col2 { get { return Col + width - 1; } }
		public bool IsInteractable { get; set; }
		protected bool IsMoving { get { return tween != null; } }

		private RectTransform RectTransform { get { return (RectTransform)transform; } }

		protected void Awake()
		{
			box = GetComponent<BoxCollider2D>();
			if (box == null)
			{
				box = gameObject.AddComponent<BoxCollider2D>();
			}
			// The collider spans the whole footprint, so a 2 by 1 block with 100 by 100 cells gets
			// a 200 by 100 box.
			box.size = new Vector2(width * cellSize.x, height * cellSize.y);
			shadowOffset = shadow.anchoredPosition;
		}

		protected virtual void Update()
		{
			if (shadow.parent != transform)
			{
				shadow.anchoredPosition = RectTransform.anchoredPosition + shadowOffset;
			}
		}

		public void Setup(Vector2 position)
		{
			RectTransform.anchoredPosition = position;
		}

		public void Reset(Vector2 position)
		{
			if (tween != null)
			{
				tween.Kill();
				tween = null;
				// A killed tween does not run its OnComplete, so the pending callback is run here
				// to let the caller finish the move it started. OnMoved is not called on this
				// path.
				onMoved();
			}
			Setup(position);
			shadow.SetParent(transform, false);
			shadow.anchoredPosition = shadowOffset;
		}

		public void ReparentShadow(RectTransform grid)
		{
			shadow.SetParent(grid, false);
			shadow.SetSiblingIndex(0);
			shadow.anchoredPosition = RectTransform.anchoredPosition + shadowOffset;
		}

		public void Move(Vector2 position, float duration, Ease ease, Action onComplete)
		{
			onMoved = onComplete;
			tween = RectTransform.DOAnchorPos(position, duration).SetEase(ease).OnComplete(() =>
			{
				tween = null;
				onMoved();
				OnMoved();
			});
		}

		protected virtual void OnMoved()
		{
		}

		protected RaycastHit2D Cast(Vector2 direction)
		{
			// Scaling by 0.49 starts the ray just inside the edge facing the drag. For example, a
			// box 200 wide cast to the right starts 98 units right of the center.
			var half = box.size * 0.49f;
			return Physics2D.Raycast((Vector2)transform.position + new Vector2(direction.x * half.x, direction.y * half.y), direction);
		}

		public void OnBeginDrag(PointerEventData eventData)
		{
			drag = Vector2.zero;
		}

		public void OnDrag(PointerEventData eventData)
		{
			drag += eventData.delta;
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			var horizontal = Mathf.Abs(drag.x) > Mathf.Abs(drag.y);
			// A drag only counts along the block's long axis: a horizontal drag needs width
			// greater than height, and a vertical one needs height greater than width, so square
			// blocks never send it. A zero drag or having no listener also stops here.
			if (!IsInteractable || drag == Vector2.zero || (horizontal ? width <= height : height <= width) || DragEvent == null)
			{
				return;
			}
			var direction = horizontal ? (drag.x > 0 ? Vector2.right : Vector2.left) : (drag.y > 0 ? Vector2.up : Vector2.down);
			DragEvent(this, direction, Cast(direction));
		}
	}
}
