/*
 * Builds the mahjong puzzle scene: a canvas with the Mahjong controller, configured by inline JSON
 * that sets its tile layout, grid geometry, timings and hint rules. The first how-to-play dialog
 * under the canvas is renamed so commands can find it by name.
 */
using RoadTrip2017.UI;
using UnityEngine;

static partial class Scenes
{
	static void Mahjong()
	{
		var go = new GameObject("Mahjong", typeof(Canvas), typeof(CanvasCameraHelper));
		Host.Add<RoadTrip2017.Controllers.Mahjong>(go, @"{""tileLayout"":""Mahjong/Default"",""tileSets"":""Mahjong/TileSets"",
			""grid"":{""centre"":{""x"":0,""y"":0,""z"":90},""offset"":{""x"":-192,""y"":-160},""halfTileWidth"":32,""halfTileHeight"":40,
				""spacing"":{""x"":-4,""y"":4},""maxLayerOffset"":2000,""maxSubCols"":16,""maxSubRows"":8},
			""prefab"":{""fadeDuration"":0.3},""matchScore"":10,""delay"":0,""durationIn"":0.15,""durationPosition"":0.15,""timeStep"":0.01,
			""easing"":""OutQuad"",""shuffleIn"":0.2,""shuffleOut"":0.2,""animateIn"":true,""hintInactiveTimer"":3,""hintTimer"":2,
			""numAttempts"":10,""skipDuration"":3,""fadeInDuration"":0.8,""fadeOutDuration"":0.2}");
		// At least one DialogHowToPlayBase must exist under the canvas; with none, indexing [0]
		// throws.
		go.GetComponentsInChildren<RoadTrip2017.Controllers.DialogHowToPlayBase>()[0].gameObject.name = "howToPlayMahjong";
	}
}
