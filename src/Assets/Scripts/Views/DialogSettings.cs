/*
 * Settings dialogs built around language choice. DialogLanguage fills a dropdown from the
 * localization manager's language list and maps between dropdown positions and language codes
 * through a parallel list, so SetupLanguages has to run before the select and get methods.
 * DialogOptions and DialogSettings add their own controls, with DialogSettings moving the shared
 * dropdown into its language group. The audio and video dialogs expose sliders, toggles and a
 * quality dropdown.
 */
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using RoadTrip2017.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace RoadTrip2017.Views
{
	public class LanguageInfo
	{
		public string Name { get; set; }
		public string Code { get; set; }
	}

	public abstract class DialogLanguage : UIManager
	{
		[SerializeField] private TextMeshProUGUI info;
		[SerializeField] private TMP_Dropdown languages;

		/// <summary>
		/// Kept in the same order as the dropdown options, so an option index is also an index into
		/// this list.
		/// </summary>
		private List<LanguageInfo> languageInfos = new List<LanguageInfo>();

		public TextMeshProUGUI Info { get { return info; } }

		protected TMP_Dropdown Languages { get { return languages; } }

		public void SetupLanguages()
		{
			languageInfos = LocalizationManager.GetAllLanguages()
				.Select(name => new LanguageInfo { Name = name, Code = LocalizationManager.GetLanguageCode(name) })
				.ToList();
			languages.ClearOptions();
			languages.AddOptions(languageInfos.Select(language => language.Name).ToList());
		}

		public void SetSelectedLanguageInfo(string code)
		{
			// FindIndex gives -1 for an unknown code, which Max turns into 0, selecting the first
			// language.
			languages.value = Mathf.Max(0, languageInfos.FindIndex(language => language.Code == code));
		}

		public LanguageInfo GetSelectedLanguageInfo()
		{
			// Throws when the list is empty, as it is before SetupLanguages runs.
			return languageInfos[languages.value];
		}
	}

	public class DialogOptions : DialogLanguage
	{
		[SerializeField] private Slider musicSlider;
		[SerializeField] private Slider sfxSlider;
		[SerializeField] private Toggle enablePinchZoom;
		[SerializeField] private Button exitButton;
		[SerializeField] private Button creditsButton;

		public Slider MusicSlider { get { return musicSlider; } }
		public Slider SfxSlider { get { return sfxSlider; } }
		public Toggle EnablePinchZoom { get { return enablePinchZoom; } }
		public Button ExitButton { get { return exitButton; } }
		public Button CreditsButton { get { return creditsButton; } }
	}

	public class DialogSettings : DialogLanguage
	{
		[SerializeField] private Button audioButton;
		[SerializeField] private Button videoButton;
		[SerializeField] private Button applyButton;
		[SerializeField] private RectTransform languageGroup;

		public Button AudioButton { get { return audioButton; } }
		public Button VideoButton { get { return videoButton; } }
		public Button ApplyButton { get { return applyButton; } }
		public RectTransform LanguageGroup { get { return languageGroup; } }

		protected override void Awake()
		{
			base.Awake();
			// Passing false keeps the dropdown's local transform values, so it is laid out
			// relative to the group.
			Languages.transform.SetParent(languageGroup, false);
		}
	}

	public class DialogSettingsAudio : UIManager
	{
		[SerializeField] private Slider musicSlider;
		[SerializeField] private Slider sfxSlider;
		[SerializeField] private Button cancelButton;
		[SerializeField] private Button applyButton;

		public Slider MusicSlider { get { return musicSlider; } }
		public Slider SfxSlider { get { return sfxSlider; } }
		public Button CancelButton { get { return cancelButton; } }
		public Button ApplyButton { get { return applyButton; } }
	}

	public class DialogSettingsVideo : UIManager
	{
		[SerializeField] private TMP_Dropdown quality;
		[SerializeField] private Toggle enableFullScreen;
		[SerializeField] private Button applyButton;

		public Toggle EnableFullScreen { get { return enableFullScreen; } }
		public Button ApplyButton { get { return applyButton; } }

		public void SetupQualitySettings(List<string> names, int current)
		{
			quality.ClearOptions();
			quality.AddOptions(names);
			// Options are replaced before the value is set, because TMP_Dropdown clamps the value
			// to the current option count.
			quality.value = current;
		}

		public int GetSelectedQuality()
		{
			// The dropdown position equals the index into the names list given to
			// SetupQualitySettings.
			return quality.value;
		}
	}
}
