/*
 * Controller for the cart dialog, holding a purchase status and the serialized product id; its
 * Setup adds nothing to the base dialog flow.
 */
using RoadTrip2017.Game;
using RoadTrip2017.IAP;
using RoadTrip2017.UI;
using RoadTrip2017.Views;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace RoadTrip2017.Controllers
{
	public class DialogCart : DialogBase<DialogCart, Views.DialogCart>
	{
		public Status CartStatus { get; set; }

		[Inject] private CacheSceneLevels cachedSceneLevels;
		[Inject] private InAppPurchaseManager inAppPurchaseManager;

		[SerializeField]
		private string productId;
		public string ProductId {
			get { return productId; }
		}

		public enum Status
		{
			None,
			PurchaseCompleted,
			PurchaseFail
		};

		public void Start() {
		}

		public override void Setup() {
		}
	}
}
