/*
 * Shows a how-to-play dialog until it has been opened once, tracked per dialog prefab name in user
 * settings. Setup hooks the view's after-open event, and that handler unhooks itself, records the
 * first opening and saves the settings to the player profile path.
 */
using RoadTrip2017.Game;
using RoadTrip2017.UI;
using RoadTrip2017.Views;
using UnityEngine;
using Zenject;

namespace RoadTrip2017.Controllers
{
   public class DialogHowToPlayBase : DialogBase<DialogHowToPlayBase, Views.DialogHowToPlayBase>
   {

      public bool GetCanShow()
      {
         // Returns true while no first opening has been recorded under this prefab's name.
         return !userSettings.GetIsFirstTimeDialogOpened(dialogPrefab.name);
      }

      public override void Setup()
      {
         // Removing before adding keeps repeated Setup calls from stacking the handler.
         dialogView.AfterOpenEvent -= OnAfterOpenEvent;
         dialogView.AfterOpenEvent += OnAfterOpenEvent;
      }

      private void OnAfterOpenEvent(UIManager uiManager)
      {
         dialogView.AfterOpenEvent -= OnAfterOpenEvent;
         Debug.LogFormat("OnAfterOpen {0}", dialogPrefab.name);
         userSettings.SetIsFirstTimeDialogOpened(dialogPrefab.name);
         userSettings.Save(playerProfiles.GetPlayerProfileDataPath());
      }
   }
}
