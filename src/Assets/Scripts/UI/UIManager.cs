/*
 * Base for UI views that fades a CanvasGroup in on Open and out on Close, raising events before
 * and after each fade; Close then destroys the GameObject. Awake adds a CanvasGroup if none
 * exists, so subclasses that override Awake call base.Awake first.
 */
using System;
using DG.Tweening;
using UnityEngine;

namespace RoadTrip2017.UI
{
	public class UIManager : MonoBehaviour
	{
		[SerializeField]
		private float duration = 0.3f;

		private CanvasGroup canvasGroup;

		public event Action<UIManager> BeforeOpenEvent;
		public event Action<UIManager> AfterOpenEvent;
		public event Action<UIManager> BeforeCloseEvent;
		public event Action<UIManager> AfterCloseEvent;

		public float Duration { get { return duration; } }

		public bool IsInteractable
		{
			get { return canvasGroup.interactable; }
			set { canvasGroup.interactable = value; }
		}

		protected virtual void Awake()
		{
			canvasGroup = GetComponent<CanvasGroup>();
			if (canvasGroup == null)
			{
				canvasGroup = gameObject.AddComponent<CanvasGroup>();
			}
		}

		public void Open()
		{
			if (BeforeOpenEvent != null)
			{
				BeforeOpenEvent(this);
			}

			// Alpha is forced to 0, so every open fades in from transparent even when the view is
			// already visible.
			canvasGroup.alpha = 0f;
			canvasGroup.DOFade(1f, duration).OnComplete(() =>
			{
				if (AfterOpenEvent != null)
				{
					AfterOpenEvent(this);
				}
			});
		}

		public void Close()
		{
			if (BeforeCloseEvent != null)
			{
				BeforeCloseEvent(this);
			}

			// Input is blocked for the whole fade-out; Open does not set interactable back.
			canvasGroup.interactable = false;
			canvasGroup.DOFade(0f, duration).OnComplete(() =>
			{
				if (AfterCloseEvent != null)
				{
					AfterCloseEvent(this);
				}

				Destroy(gameObject);
			});
		}
	}
}
