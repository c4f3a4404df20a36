/*
 * Options dialog that shows build info, adjusts music and effects volume, and lets the player
 * choose the language and pinch zoom. Awake reads the build manifest once. Setup copies the stored
 * settings into the view, re-registers its listeners and hooks a one-shot before-open handler that
 * fills the language list. The exit button closes the view, applies the chosen language and saves.
 * Volume changes reach userSettings as the sliders move, but they are written to disk only on
 * exit.
 */
using System.Collections.Generic;
using I2.Loc;
using Newtonsoft.Json;
using RoadTrip2017.Audio;
using RoadTrip2017.Game;
using RoadTrip2017.UI;
using RoadTrip2017.Views;
using UnityEngine;
using Zenject;

namespace RoadTrip2017.Controllers
{
   public class DialogOptions : DialogBase<DialogOptions, Views.DialogOptions>
   {
      /// <summary>
      /// Filled once in Awake, and null when no build manifest resource exists.
      /// </summary>
      private string buildInfo;

      /// <summary>
      /// Optional injections can leave the players null, so the volume handlers check before
      /// calling them.
      /// </summary>
      [InjectOptional]
      private MusicPlayer musicPlayer;

      [InjectOptional]
      private SfxPlayer sfxPlayer;

      [InjectOptional]
      private GameManager gameManager;

      /// <summary>
      /// Setup only ever hides the credits button; setting this to true does not re-show a button
      /// hidden by an earlier Setup.
      /// </summary>
      [SerializeField]
      private bool showCreditsAndHelpButtons;

      public void Awake()
      {
         buildInfo = BuildManifest();
      }

      public override void Setup()
      {
         dialogView.Info.text = buildInfo;
         dialogView.MusicSlider.value = userSettings.MusicVolume;
         dialogView.SfxSlider.value = userSettings.SfxVolume;
         dialogView.EnablePinchZoom.isOn = userSettings.IsPinchZoomEnabled;

         // Each RemoveAllListeners call clears the handlers from a previous Setup so a value
         // change fires only one handler.
         dialogView.MusicSlider.onValueChanged.RemoveAllListeners();
         dialogView.MusicSlider.onValueChanged.AddListener(OnMusicVolumeChanged);

         dialogView.SfxSlider.onValueChanged.RemoveAllListeners();
         dialogView.SfxSlider.onValueChanged.AddListener(OnSfxVolumeChanged);

         dialogView.ExitButton.onClick.RemoveAllListeners();
         dialogView.ExitButton.onClick.AddListener(OnExitButtonClicked);

         dialogView.BeforeOpenEvent -= OnBeforeOpen;
         dialogView.BeforeOpenEvent += OnBeforeOpen;

         if (!showCreditsAndHelpButtons)
         {
            dialogView.CreditsButton.gameObject.SetActive(false);
         }
      }

      /// <summary>
      /// Parses the "buildmanifest" text resource as a JSON string dictionary. For version "1.2" it
      /// returns "v 1.2 built " followed by the build time and the Unity version. A manifest that
      /// lacks either key throws when indexed, and a missing resource yields null.
      /// </summary>
      public static string BuildManifest()
      {
         var buildmanifest = Resources.Load<TextAsset>("buildmanifest");
         if (buildmanifest != null)
         {
            var obj = JsonConvert.DeserializeObject<Dictionary<string, string>>(buildmanifest.text);
            var version = obj["version"];
            var buildTime = obj["buildTime"];
            return string.Format("v {0} built {1} Unity {2}", version, buildTime, Application.unityVersion);
         }

         return null;
      }

      /// <summary>
      /// Unhooks itself first, so the language list is rebuilt once per Setup.
      /// </summary>
      private void OnBeforeOpen(UIManager uiManager)
      {
         dialogView.BeforeOpenEvent -= OnBeforeOpen;

         var localeName = LocalizationManager.CurrentRegion;
         var localeCode = LocalizationManager.CurrentRegionCode;
         var languageCode = LocalizationManager.CurrentLanguageCode;

         Debug.LogFormat("region {0} regionCode {1} languageCode {2}", localeName, localeCode, languageCode);

         dialogView.SetupLanguages();
         dialogView.SetSelectedLanguageInfo(languageCode);
      }

      public DialogOptions SetShowCreditsAndHelpButtons(bool isShown)
      {
         showCreditsAndHelpButtons = isShown;
         return this;
      }

      private void OnExitButtonClicked()
      {
         // The view is closed first, and the selected language and toggle are still read from it
         // afterwards.
         dialogView.Close();

         var selectedLanguageInfo = dialogView.GetSelectedLanguageInfo();
         LocalizationManager.CurrentLanguageCode = selectedLanguageInfo.Code;
         Debug.LogFormat("LocalizationManager.CurrentLanguageCode {0}", LocalizationManager.CurrentLanguageCode);

         userSettings.IsPinchZoomEnabled = dialogView.EnablePinchZoom.isOn;
         userSettings.Save(playerProfiles.GetPlayerProfileDataPath());
      }

      private void OnSfxVolumeChanged(float volume)
      {
         // Stores the raw slider value and sends the player the dB value from ConvertToDb.
         userSettings.SfxVolume = volume;
         if (sfxPlayer != null)
         {
            sfxPlayer.SetVolume(userSettings.ConvertToDb(volume));
         }
      }

      private void OnMusicVolumeChanged(float volume)
      {
         userSettings.MusicVolume = volume;
         if (musicPlayer != null)
         {
            musicPlayer.SetVolume(userSettings.ConvertToDb(volume));
         }
      }
   }
}
