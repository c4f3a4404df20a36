/*
 * Registers with Host a builder for each named scene. For every scene it first adds a Zenject
 * SceneContext, then runs the builder, then fills the dialog prefab field of every dialog
 * behaviour found in the scene. The builders create root objects whose controllers are configured
 * from inline JSON. Where a controller needs objects it keeps in private fields, they reach those
 * fields by reflection.
 */
using System;
using System.Reflection;
using RoadTrip2017.Controllers;
using RoadTrip2017.Game;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public static partial class Scenes
{
	public static void Register()
	{
		Add("splash", Splash);
		Add("main", MainScene);
		Add("landing", Landing);
		Add("map", Map);
		Add("bonusMap", BonusMap);
		Add("blockslide", BlockSlide);
		Add("mahjong", Mahjong);
	}

	static void Add(string name, Action build)
	{
		Host.RegisterScene(name, () =>
		{
			// The SceneContext is created before the builder runs, and its object's scene tells
			// which scene's roots to scan afterwards.
			var scene = Host.Add<SceneContext>(new GameObject("SceneContext")).gameObject.scene;
			build();
			foreach (var root in scene.GetRootGameObjects())
			{
				// Passing true includes inactive objects, so hidden dialogs get their prefab as
				// well.
				foreach (var behaviour in root.GetComponentsInChildren<MonoBehaviour>(true))
				{
					SetDialogPrefab(behaviour);
				}
			}
		});
	}

	/// <summary>
	/// Climbs the base types to the closed DialogBase&lt;,&gt; and asks Host for a prefab named
	/// after the behaviour's object, using the second type argument as its component type. The
	/// private dialogPrefab field must be looked up on that generic base type, because reflection
	/// on a derived type does not return a base class's private fields. Behaviours without that
	/// base are left untouched.
	/// </summary>
	static void SetDialogPrefab(MonoBehaviour behaviour)
	{
		for (var type = behaviour.GetType(); type != null; type = type.BaseType)
		{
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(DialogBase<,>))
			{
				var prefab = Host.Prefab(behaviour.name, type.GetGenericArguments()[1]);
				type.GetField("dialogPrefab", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(behaviour, prefab);
				return;
			}
		}
	}

	static T Field<T>(object owner, string name)
	{
		// Finds only fields declared on the owner's exact runtime type. A missing name makes
		// GetField return null, and the GetValue call then throws.
		return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
	}

	static void Splash()
	{
		var splash = Host.Add<RoadTrip2017.Splash>(new GameObject("Splash"),
			"{\"delay\": 0.3, \"fadeIn\": 0.3, \"fadeOut\": 0.3, \"titleDelay\": 0.3}");
		Field<CanvasGroup>(splash, "canvasGroup").GetComponent<RectTransform>().sizeDelta = new Vector2(1920, 1080);
		var pubGroup = Field<CanvasGroup>(splash, "pubGroupPrefab");
		pubGroup.gameObject.AddComponent<Image>();
		new GameObject("image", typeof(Image)).transform.SetParent(pubGroup.transform, false);
	}

	static void MainScene()
	{
		Host.Add<Camera>(new GameObject("Main Camera"));
		Host.Add<GameInstaller>(new GameObject("GameInstaller"));
	}

	static void Landing()
	{
		Host.Add<RoadTrip2017.Controllers.Landing>(new GameObject("Landing"), "{\"welcomeFadeIn\": 0.3}");
	}

	static void Map()
	{
		Host.Add<RoadTrip2017.Controllers.Map>(new GameObject("Map"), @"{
			""mapInfos"": [
				{""name"": ""route66"", ""thumbSprite"": ""Sprites/route66"", ""textId"": ""SCENE_ROUTE66""},
				{""name"": ""grandcanyon"", ""thumbSprite"": ""Sprites/grandcanyon"", ""textId"": ""SCENE_GRANDCANYON""},
				{""name"": ""vegas"", ""thumbSprite"": ""Sprites/vegas"", ""textId"": ""SCENE_VEGAS""}],
			""modeIcons"": [""Sprites/BlockSlide"", ""Sprites/Mahjong""],
			""rateUs"": {""minLaunches"": 3, ""minDays"": 2, ""askLaterDays"": 5}}");
	}

	static void BonusMap()
	{
		// Each entry has the shape of PuzzleLevelInfo: a PuzzleMode name and a Resources path.
		// GameManager loads the layout from that path, and BonusPuzzles records the path once the
		// level has been played.
		Host.Add<RoadTrip2017.Controllers.BonusMap>(new GameObject("BonusMap"), @"{
			""puzzleLevels"": [
				{""puzzleMode"": ""BlockSlide"", ""resourcePath"": ""BlockSlide/Bonus1""},
				{""puzzleMode"": ""Mahjong"", ""resourcePath"": ""Mahjong/Bonus1""},
				{""puzzleMode"": ""BlockSlide"", ""resourcePath"": ""BlockSlide/Bonus2""},
				{""puzzleMode"": ""Mahjong"", ""resourcePath"": ""Mahjong/Bonus2""}],
			""modeIcons"": [""Sprites/BlockSlide"", ""Sprites/Mahjong""],
			""maxContainerSize"": 6,
			""padding"": {""left"": 20, ""right"": 20, ""top"": 20, ""bottom"": 20},
			""cellSize"": {""x"": 300, ""y"": 200},
			""spacing"": {""x"": 20, ""y"": 20},
			""startCorner"": ""UpperLeft"",
			""startAxis"": ""Vertical"",
			""childAlignment"": ""UpperLeft"",
			""constraint"": ""FixedRowCount""}");
	}
}
