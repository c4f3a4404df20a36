/*
 * Settings hub that shows build info and the language choice, and opens the audio and video
 * sub-dialogs. While a sub-dialog is open this view is made non-interactable, and each
 * sub-dialog's close callback restores it. Apply closes the view, sets the chosen language and
 * saves user settings.
 */
using I2.Loc;
using Newtonsoft.Json;
using UnityEngine;

namespace RoadTrip2017.Controllers
{
   public class DialogSettings : DialogBase<DialogSettings, Views.DialogSettings>
   {
      /// <summary>
      /// Set only through HideVideoSettings before Setup, and nothing here clears it. Once set,
      /// Setup hides the video button.
      /// </summary>
      private bool hideVideoSettings;
      private string buildInfo;

      [SerializeField]
      private DialogSettingsAudio dialogSettingsAudio;

      [SerializeField]
      private DialogSettingsVideo dialogSettingsVideo;

      public void Awake()
      {
         // Reuses the options dialog's manifest parser, so this is null when no manifest resource
         // exists.
         buildInfo = DialogOptions.BuildManifest();
      }

      public override void Setup()
      {
         dialogView.Info.text = buildInfo;

         dialogView.AudioButton.onClick.RemoveAllListeners();
         dialogView.AudioButton.onClick.AddListener(OnAudioButtonClicked);

         dialogView.VideoButton.onClick.RemoveAllListeners();
         dialogView.VideoButton.onClick.AddListener(OnVideoButtonClicked);

         dialogView.ApplyButton.onClick.RemoveAllListeners();
         dialogView.ApplyButton.onClick.AddListener(OnApplyButtonClicked);

         if (hideVideoSettings)
         {
            dialogView.VideoButton.gameObject.SetActive(false);
         }

         // The language group is visible only when the PlayerPrefs int "localization.enabled" is
         // 1; a missing key reads as 0 and hides it.
         dialogView.LanguageGroup.gameObject.SetActive(PlayerPrefs.GetInt("localization.enabled", 0) == 1);

         dialogView.BeforeOpenEvent -= OnBeforeOpen;
         dialogView.BeforeOpenEvent += OnBeforeOpen;
      }

      public DialogSettings HideVideoSettings()
      {
         hideVideoSettings = true;
         return this;
      }

      /// <summary>
      /// One-shot because it unhooks itself, so the language list is built once per Setup.
      /// </summary>
      private void OnBeforeOpen(UI.UIManager uiManager)
      {
         dialogView.BeforeOpenEvent -= OnBeforeOpen;

         var localeName = LocalizationManager.CurrentRegion;
         var localeCode = LocalizationManager.CurrentRegionCode;
         var languageCode = LocalizationManager.CurrentLanguageCode;

         Debug.LogFormat("region {0} regionCode {1} languageCode {2}", localeName, localeCode, languageCode);

         dialogView.SetupLanguages();
         dialogView.SetSelectedLanguageInfo(languageCode);
      }

      private void OnApplyButtonClicked()
      {
         // The language selection is read after Close, as in the options dialog.
         dialogView.Close();

         var selectedLanguageInfo = dialogView.GetSelectedLanguageInfo();
         LocalizationManager.CurrentLanguageCode = selectedLanguageInfo.Code;
         Debug.LogFormat("LocalizationManager.CurrentLanguageCode {0}", LocalizationManager.CurrentLanguageCode);

         userSettings.Save(playerProfiles.GetPlayerProfileDataPath());
      }

      /// <summary>
      /// Blocks input to this view and attaches the close callback before opening the video
      /// sub-dialog, so closing that dialog re-enables this one.
      /// </summary>
      private void OnVideoButtonClicked()
      {
         dialogView.IsInteractable = false;

         dialogSettingsVideo.Load();
         dialogSettingsVideo.OnClose(dialog =>
                                     {
                                        dialogView.IsInteractable = true;
                                     });
         dialogSettingsVideo.Open();
      }

      /// <summary>
      /// Same flow as the video button, using the audio sub-dialog.
      /// </summary>
      private void OnAudioButtonClicked()
      {
         dialogView.IsInteractable = false;

         dialogSettingsAudio.Load();
         dialogSettingsAudio.OnClose(dialog =>
                                     {
                                        dialogView.IsInteractable = true;
                                     });
         dialogSettingsAudio.Open();
      }
   }
}
