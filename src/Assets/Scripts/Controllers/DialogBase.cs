/*
 * Generic base for dialog controllers, where T is the concrete dialog type so fluent calls return
 * it. Load creates the view through ViewManager and subscribes to its close events; Open runs the
 * subclass Setup and then opens the view. Only one before-close and one close callback are kept,
 * each later call replacing the earlier one. Load must come before Open or anything touching
 * dialogView.
 */
using System;
using RoadTrip2017.User;
using RoadTrip2017.UI;
using RoadTrip2017.Views;
using UnityEngine;
using Zenject;

namespace RoadTrip2017.Controllers
{
	public abstract class DialogBase<T, TDialogView> : MonoBehaviour 
		where T : Component
		where TDialogView : UIManager
	{
		protected TDialogView dialogView;
		private Action<T> onCloseAction;
		private Action<T> onBeforeCloseAction;

		[Inject] private ViewManager viewManager;
		[Inject] protected UserSettings userSettings;
		[Inject] protected PlayerProfiles playerProfiles;

		[SerializeField]
		protected GameObject dialogPrefab;


		public abstract void Setup();

		public float Duration {
			get { return dialogView.Duration; }
		}

		public virtual T SetTitle(string title) {
			return this as T;
		}

		/// <summary>
		/// Each Load replaces dialogView with a new view from the prefab and subscribes to its
		/// events.
		/// </summary>
		public virtual T Load() {
			dialogView = viewManager.LoadDialog<TDialogView>(dialogPrefab);

			if (dialogView != null) {
				dialogView.BeforeOpenEvent += OnBeforeOpenEvent;
				dialogView.BeforeCloseEvent += OnBeforeCloseEvent;
				dialogView.AfterCloseEvent += OnAfterCloseEvent;
			}
			
			return this as T;
		}

		private void OnBeforeCloseEvent(UIManager uiManager) {
			if (onBeforeCloseAction != null) {
				onBeforeCloseAction(this as T);
			}
		}

		private void OnAfterCloseEvent(UIManager uiManager) {
			if (onCloseAction != null) {
				onCloseAction(this as T);
			}
		}

		private void OnBeforeOpenEvent(UIManager uiManager) {
		}

		public virtual void Open() {
			Setup();
		
			if (dialogView != null) {
				dialogView.Open();
			}
		}

		public virtual void Close() {
		}

		/// <summary>
		/// Stores a single callback; a second call replaces the first.
		/// </summary>
		public virtual void OnBeforeClose(Action<T> onBeforeClose) {
			onBeforeCloseAction = onBeforeClose;
		}

		public virtual void OnClose(Action<T> onClose) {
			onCloseAction = onClose;
		}
	}
}
