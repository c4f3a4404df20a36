using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using DG.Tweening;
using GameKit.Misc;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using Debug=UnityEngine.Debug;
using Object=UnityEngine.Object;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace RoadTrip2017
{
	/// <summary>
	/// Shows optional publisher images listed in config.json beside the data folder, then loads
	/// "main" additively. It then fades the dev logo and title and unloads the splash scene.
	/// </summary>
	public class Splash : MonoBehaviour
	{
		private static readonly ILogger log = Debug.unityLogger;

		[SerializeField] private CanvasGroup canvasGroup;

		[SerializeField] private float delay;

		[SerializeField] private CanvasGroup devGroup;

		[SerializeField] private float fadeIn;

		[SerializeField] private float fadeOut;

		[SerializeField] private TextMeshProUGUI loading;

		[SerializeField] private Image alrovia;

		[SerializeField] private CanvasGroup pubGroupPrefab;

		[SerializeField] private float titleDelay;

		[SerializeField] private Image titleLogo;

		private bool isPubGroupRunning;

		private CanvasGroup pubGroup;

		public void Start()
		{
			log.LogFormat(LogType.Log, "RAM {0} V-RAM {1}", SystemInfo.systemMemorySize, SystemInfo.graphicsMemorySize);
			log.LogFormat(LogType.Log, "Screen {0} x {1} full screen {2} graphics quality {3}",
			              Screen.width, Screen.height, Screen.fullScreen, QualitySettings.names[QualitySettings.GetQualityLevel()]);

			Color clear = new Color(1, 1, 1, 0);
			this.titleLogo.color = clear;

			// The handler removes itself on the first scene load, so the title sequence starts
			// only once.
			SceneManager.sceneLoaded -= OnSceneLoaded;
			SceneManager.sceneLoaded += OnSceneLoaded;
			StartCoroutine(LoadPublisherScreens());
		}

		/// <summary>
		/// load publisher screens
		/// </summary>
		private IEnumerator LoadPublisherScreens()
		{
			// The parent of Application.dataPath, meaning the folder that contains the data
			// folder.
			string rootPath = Directory.GetParent(Application.dataPath).FullName;

			const string CONFIG_FILENAME = "config.json";
			string configFileName = Path.Combine(rootPath, CONFIG_FILENAME);
			log.LogFormat(LogType.Log, "configFileName {0} exists {1}", configFileName, File.Exists(configFileName));

			// Without a config file, main is loaded at once and isPubGroupRunning stays false, so
			// the title sequence does not wait.
			if(!File.Exists(configFileName))
			{
				SceneManager.LoadSceneAsync("main", LoadSceneMode.Additive);
				yield break;
			}

			// ShowSplashThenTitle polls this flag and waits until every publisher image has been
			// shown.
			this.isPubGroupRunning = true;
			this.devGroup.alpha = 0;

			var splashInfos = JsonConvert.DeserializeObject<SplashScreens>(File.ReadAllText(configFileName));
			// A null result skips all images. Image files that do not exist are skipped after
			// being logged.
			if (splashInfos != null)
			{
				foreach (SplashInfo splashInfo in splashInfos.SplashInfos)
				{
					string imagePath = splashInfo.ImagePath;

					string fileName = Path.Combine(rootPath, imagePath);
					bool fileNameExists = File.Exists(fileName);
					log.LogFormat(LogType.Log, "{0} exists {1}", fileName, fileNameExists);
					if (fileNameExists)
					{
						yield return this.LoadPublisherScreen(fileName, splashInfo);
					}
				}
			}

			// show dev logo
			this.devGroup.alpha = 1;

			// The dev logo is switched on before the last publisher image fades, so it is revealed
			// as that image fades out. The fade uses fadeIn as its duration.
			if(this.pubGroup != null)
			{
				// fade out last image
				Tween doFade = this.pubGroup.DOFade(0, this.fadeIn);
				yield return doFade.WaitForCompletion();
			}
			log.LogFormat(LogType.Log, "done");

			this.isPubGroupRunning = false;

			SceneManager.LoadSceneAsync("main", LoadSceneMode.Additive);
			yield break;
		}

		private IEnumerator LoadPublisherScreen(string fileName, SplashInfo splashInfo)
		{
			log.LogFormat(LogType.Log, "loading... {0}", fileName);

			// The previous group is kept until the new one has faded in, so no blank frame appears
			// between images. The first image shows at full alpha immediately.
			CanvasGroup previousGroup = this.pubGroup;

			Stopwatch stopwatch = new Stopwatch();
			stopwatch.Start();

			// instatiate
			this.pubGroup = Instantiate(this.pubGroupPrefab, this.canvasGroup.transform);
			this.pubGroup.name = Path.GetFileNameWithoutExtension(fileName);

			if(previousGroup != null)
			{
				// hide it
				this.pubGroup.alpha = 0;
			}

			/*load Texture2D */
			byte[] imageBytes = File.ReadAllBytes(fileName);

			// The 2x2 size is only a starting point. LoadImage resizes the texture to the decoded
			// image.
			Texture2D texture = new Texture2D(2, 2);
			texture.LoadImage(imageBytes);
			texture.Apply();

			log.LogFormat(LogType.Log, "loaded {0} {1} x {2}, elapsed {3:00}:{4:00}.{5:00}",
			          fileName, texture.width, texture.height, stopwatch.Elapsed.Minutes, stopwatch.Elapsed.Seconds, stopwatch.Elapsed.Milliseconds / 10);

			Image image = this.pubGroup.transform.GetChild(0).GetComponent<Image>();
			if (image != null)
			{
				image.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height),
				                             new Vector2(0.5f, 0.5f), 100);
				image.preserveAspect = true;
				image.color = Color.white;
			}

			Image background = this.pubGroup.GetComponent<Image>();
			if (background != null)
			{
				background.color = splashInfo.BackgroundColor;
			}

			// The bars are sized from the image's pixel dimensions, not from the sprite.
			this.BuildFillSides(this.pubGroup.transform, new Vector2(texture.width, texture.height), splashInfo.BackgroundColor);

			this.loading.gameObject.SetActive(false);

			stopwatch.Stop();
			log.LogFormat(LogType.Log, "elapsed {0:00}:{1:00}.{2:00}",
			          stopwatch.Elapsed.Minutes, stopwatch.Elapsed.Seconds, stopwatch.Elapsed.Milliseconds / 10);

			if(previousGroup != null)
			{
				// fade in this image
				Tween doFade = this.pubGroup.DOFade(1, this.fadeIn);
				yield return doFade.WaitForCompletion();

				// destroy previous group
				Destroy(previousGroup.gameObject);
			}

			/*wait for secs */
			yield return YieldHelpers.Get(splashInfo.Duration);

			yield break;
		}

		/// <summary>
		/// Create fill sides
		/// </summary>
		private void BuildFillSides(Transform parent, Vector2 imageSize, Color backgroundColor)
		{
			// The scale fits the image inside the canvas. For example, a 1920x1080 canvas (1.78)
			// and a 1000x1000 image (1.0) give scale 1.08. The image is drawn 1080 wide, leaving
			// side bars of (1920-1080)/2 = 420 each.
			float scale;
			Vector2 screenSize = this.canvasGroup.GetComponent<RectTransform>().sizeDelta;
			float screenAspectRatio = screenSize.x / screenSize.y;
			float imageAspectRatio = imageSize.x / imageSize.y;

			if(screenAspectRatio > imageAspectRatio)
			{
				scale = screenSize.y / imageSize.y;
			}
			else
			{
				scale = screenSize.x / imageSize.x;
			}

			log.LogFormat(LogType.Log, "screenAspectRatio {0} imageAspectRatio {1} scale {2}", screenAspectRatio, imageAspectRatio, scale);

			// When the aspect ratios match, no bars are needed.
			if (Mathf.Approximately(screenAspectRatio, imageAspectRatio))
			{
				return;
			}

			// if screen aspect is greater than image, fill left and right
			if (screenAspectRatio > imageAspectRatio)
			{
				float sidesWidth = (screenSize.x - scale * imageSize.x) * 0.5f;
				this.BuildLeftAndRight(parent, sidesWidth, backgroundColor, true);
				this.BuildLeftAndRight(parent, sidesWidth, backgroundColor, false);
			}
			// if screen aspect is less than image, fill top and bottom
			else
			{
				float topAndBottomHeight = (screenSize.y - scale * imageSize.y) * 0.5f;
				this.BuildTopAndBottom(parent, topAndBottomHeight, backgroundColor, true);
				this.BuildTopAndBottom(parent, topAndBottomHeight, backgroundColor, false);
			}
		}

		private void BuildTopAndBottom(Transform parent, float height, Color backgroundColor, bool isTop)
		{
			var gameObjectTopAndBottom = new GameObject(isTop ? "top" : "bottom", typeof (Image));
			// SetParent keeps the world transform by default, so the scale is reset to one below.
			gameObjectTopAndBottom.transform.SetParent(parent);

			Image imageTopAndBottom = gameObjectTopAndBottom.GetComponent<Image>();
			imageTopAndBottom.color = backgroundColor;

			RectTransform rectTransformTopAndBottom = gameObjectTopAndBottom.GetComponent<RectTransform>();
			rectTransformTopAndBottom.localScale = Vector3.one;

			if (isTop)
			{
				rectTransformTopAndBottom.anchorMin = new Vector2(0, 1);
				rectTransformTopAndBottom.anchorMax = new Vector2(1, 1);
			}
			else
			{
				rectTransformTopAndBottom.anchorMin = new Vector2(0, 0);
				rectTransformTopAndBottom.anchorMax = new Vector2(1, 0);
			}

			rectTransformTopAndBottom.sizeDelta = new Vector2(0, height);
			// The bar is anchored to the top or bottom edge with a centred pivot, so it is offset
			// inward by half its height. A 100-high top bar is centred 50 below the top.
			rectTransformTopAndBottom.anchoredPosition = new Vector2(0, (isTop ? -height : height) * 0.5f);
		}

		/// <summary>
		/// Create fill sides
		/// </summary>
		private void BuildLeftAndRight(Transform parent, float width, Color backgroundColor, bool isLeft)
		{
			var gameObjectLeftAndRight = new GameObject(isLeft ? "left" : "right", typeof (Image));
			gameObjectLeftAndRight.transform.SetParent(parent);

			Image imageLeftAndRight = gameObjectLeftAndRight.GetComponent<Image>();
			imageLeftAndRight.color = backgroundColor;

			RectTransform rectTransformLeftAndRight = gameObjectLeftAndRight.GetComponent<RectTransform>();
			rectTransformLeftAndRight.localScale = Vector3.one;

			if (isLeft)
			{
				rectTransformLeftAndRight.anchorMin = new Vector2(0, 0);
				rectTransformLeftAndRight.anchorMax = new Vector2(0, 1);
			}
			else
			{
				rectTransformLeftAndRight.anchorMin = new Vector2(1, 0);
				rectTransformLeftAndRight.anchorMax = new Vector2(1, 1);
			}

			rectTransformLeftAndRight.sizeDelta = new Vector2(width, 0);
			// The bar is anchored to the left or right edge with a centred pivot, so it is offset
			// inward by half its width.
			rectTransformLeftAndRight.anchoredPosition = new Vector2((isLeft ? width : -width) * 0.5f, 0);
		}

		private void OnSceneLoaded(Scene scene, LoadSceneMode sceneMode)
		{
			SceneManager.sceneLoaded -= OnSceneLoaded;

			StartCoroutine(this.ShowSplashThenTitle());
		}

		private IEnumerator ShowSplashThenTitle()
		{
			log.LogFormat(LogType.Log, "ShowSplashThenTitle isPubGroupRunning {0}", this.isPubGroupRunning);
			// Polls once per frame until the publisher screens have finished.
			while(this.isPubGroupRunning)
			{
				yield return YieldHelpers.EndOfFrame;
			}

			log.LogFormat(LogType.Log, "starting sequence...");
			this.loading.gameObject.SetActive(false);

			Sequence sequence = DOTween.Sequence();

			sequence.AppendInterval(this.delay);
			sequence.Append(this.devGroup.DOFade(0, this.fadeIn));
			sequence.AppendInterval(this.titleDelay);

			sequence.Append(this.titleLogo.DOFade(1, this.fadeIn));
			sequence.AppendInterval(this.titleDelay);

			sequence.Append(this.canvasGroup.DOFade(0, this.fadeOut));

			yield return sequence.WaitForCompletion();
			log.LogFormat(LogType.Log, "unload splash...");
			// This unloads the scene that holds this object, so nothing after this line should
			// depend on it.
			SceneManager.UnloadSceneAsync("splash");
		}

		public class SplashScreens
		{
			[JsonProperty("splashScreens")]
			public List<SplashInfo> SplashInfos { get; set; }
		}

		public class SplashInfo
		{
			[JsonProperty("backgroundColor")]
			[JsonConverter(typeof(HexColorConverter))]
			public Color BackgroundColor { get; set; }

			[JsonProperty("imagePath")]
			public string ImagePath { get; set; }

			[JsonProperty("duration")]
			public float Duration { get; set; }
		}

		/// <summary>
		/// Read-only converter: writing throws. A missing, non-string or unparseable value becomes
		/// black.
		/// </summary>
		public class HexColorConverter : JsonConverter
		{
			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
			{
				throw new NotSupportedException();
			}

			public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				var hexString = reader.Value as string;

				if (hexString != null)
				{
					Color color;
					if (ColorUtility.TryParseHtmlString(hexString, out color))
					{
						return color;
					}
				}

				return Color.black;
			}

			public override bool CanConvert(Type objectType)
			{
				return objectType == typeof (Color);
			}
		}
	}
}
