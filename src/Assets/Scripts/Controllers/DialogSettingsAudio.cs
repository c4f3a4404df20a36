/*
 * Audio settings with live preview. Moving a slider changes the player volume immediately but
 * leaves userSettings untouched. Apply copies both slider values into userSettings and saves them.
 * Cancel pushes the stored volumes back through the same handlers, undoing the preview before the
 * view closes.
 */
using RoadTrip2017.Audio;
using RoadTrip2017.Game;
using RoadTrip2017.User;
using RoadTrip2017.Views;
using UnityEngine;
using Zenject;

namespace RoadTrip2017.Controllers
{
   public class DialogSettingsAudio : DialogBase<DialogSettingsAudio, Views.DialogSettingsAudio>
   {
      /// <summary>
      /// Either player may be absent, so the handlers null-check before calling them.
      /// </summary>
      [InjectOptional]
      private MusicPlayer musicPlayer;

      [InjectOptional]
      private SfxPlayer sfxPlayer;

      public override void Setup()
      {
         dialogView.MusicSlider.value = userSettings.MusicVolume;
         dialogView.SfxSlider.value = userSettings.SfxVolume;

         dialogView.MusicSlider.onValueChanged.RemoveAllListeners();
         dialogView.MusicSlider.onValueChanged.AddListener(OnMusicVolumeChanged);

         dialogView.SfxSlider.onValueChanged.RemoveAllListeners();
         dialogView.SfxSlider.onValueChanged.AddListener(OnSfxVolumeChanged);

         dialogView.CancelButton.onClick.RemoveAllListeners();
         dialogView.CancelButton.onClick.AddListener(OnCancelButtonClicked);

         dialogView.ApplyButton.onClick.RemoveAllListeners();
         dialogView.ApplyButton.onClick.AddListener(OnApplyButtonClicked);
      }

      /// <summary>
      /// The stored values are replayed through the change handlers so the players return to their
      /// saved volume. The sliders are not reset here, but Setup reloads them on the next opening.
      /// </summary>
      private void OnCancelButtonClicked()
      {
         OnSfxVolumeChanged(userSettings.SfxVolume);
         OnMusicVolumeChanged(userSettings.MusicVolume);

         dialogView.Close();
      }

      private void OnApplyButtonClicked()
      {
         userSettings.SfxVolume = dialogView.SfxSlider.value;
         userSettings.MusicVolume = dialogView.MusicSlider.value;
         userSettings.Save(playerProfiles.GetPlayerProfileDataPath());

         dialogView.Close();
      }

      /// <summary>
      /// Unlike the options dialog, this handler does not write to userSettings; only Apply does.
      /// </summary>
      private void OnSfxVolumeChanged(float volume)
      {
         if (sfxPlayer != null)
         {
            sfxPlayer.SetVolume(userSettings.ConvertToDb(volume));
         }
      }

      private void OnMusicVolumeChanged(float volume)
      {
         if (musicPlayer != null)
         {
            musicPlayer.SetVolume(userSettings.ConvertToDb(volume));
         }
      }
   }
}
