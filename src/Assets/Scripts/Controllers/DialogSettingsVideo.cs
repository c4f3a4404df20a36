/*
 * Video settings. Setup fills the quality list and the fullscreen toggle from the current engine
 * state. Apply changes the quality level and the fullscreen mode only when they differ from the
 * current ones, records them in userSettings, saves and closes.
 */
using System.Linq;
using GameKit.Misc;
using RoadTrip2017.Audio;
using RoadTrip2017.Game;
using RoadTrip2017.User;
using RoadTrip2017.Views;
using UnityEngine;
using Zenject;

namespace RoadTrip2017.Controllers
{
   public class DialogSettingsVideo : DialogBase<DialogSettingsVideo, Views.DialogSettingsVideo>
   {
      private static readonly ILogger log = Debug.unityLogger;

      public override void Setup()
      {
         // The index of a quality name in this list is the quality level, which is why
         // currentQuality can index it below.
         var qualitySettings = QualitySettings.names.ToList();
         var currentQuality = QualitySettings.GetQualityLevel();

         var resolution = Screen.currentResolution;
         log.LogFormat(LogType.Log, "current resolution {0} x {1} @ {2} is fullscreen {3}", resolution.width,
                       resolution.height, resolution.refreshRate, Screen.fullScreen);

         log.LogFormat(LogType.Log, "quality level {0} {1}", currentQuality, qualitySettings[currentQuality]);

         dialogView.SetupQualitySettings(qualitySettings, currentQuality);
         dialogView.EnableFullScreen.isOn = Screen.fullScreen;

         dialogView.ApplyButton.onClick.RemoveAllListeners();
         dialogView.ApplyButton.onClick.AddListener(OnApplyButtonClicked);
      }

      private void OnApplyButtonClicked()
      {
         var newQualityLevel = dialogView.GetSelectedQuality();
         // An unchanged level skips both the engine call and the settings write.
         if (newQualityLevel != QualitySettings.GetQualityLevel())
         {
            QualitySettings.SetQualityLevel(newQualityLevel);
            userSettings.GraphicsQuality = newQualityLevel;

            // Indexes the names with the level just stored, so the log shows the name of the new
            // level.
            log.LogFormat(LogType.Log, "new quality settings {0}", QualitySettings.names[userSettings.GraphicsQuality]); 
         }

         // A resolution is requested only when the toggle differs from the current fullscreen
         // state.
         if (dialogView.EnableFullScreen.isOn != Screen.fullScreen)
         {
            var resolution = ScreenUtility.GetResolution(dialogView.EnableFullScreen.isOn);
            userSettings.IsFullScreen = dialogView.EnableFullScreen.isOn;
            log.LogFormat(LogType.Log, "new resolution settings {0} x {1} full screen {2}", resolution.width, resolution.height, userSettings.IsFullScreen);

            // The screen change runs as a coroutine started on this controller.
            StartCoroutine(ScreenUtility.WaitForScreenChange(resolution.width, resolution.height, userSettings.IsFullScreen));
         }

         // Saves even when neither quality nor fullscreen changed.
         userSettings.Save(playerProfiles.GetPlayerProfileDataPath());

         dialogView.Close();
      }
   }
}
