/*
 * Builds the block-slide puzzle scene. A canvas holds the BlockSlide controller, configured from
 * inline JSON, and its first how-to-play dialog is renamed so commands can find it by name.
 * Colliders under the grid wall in the board and mark its exit.
 */
using RoadTrip2017.UI;
using UnityEngine;

static partial class Scenes
{
	static void BlockSlide()
	{
		var go = new GameObject("BlockSlide", typeof(Canvas), typeof(CanvasCameraHelper));
		Host.Add<RoadTrip2017.Controllers.BlockSlide>(go, @"{""layout"":""BlockSlide/Default"",""blockSize"":{""x"":100,""y"":100},""duration"":0.1,""easing"":""OutQuad"",
			""skipDuration"":3,""fadeInDuration"":0.2,""fadeOutDuration"":0.2}", "popupMatch3");
		go.GetComponentsInChildren<RoadTrip2017.Controllers.DialogHowToPlayBase>()[0].gameObject.name = "howToPlayBlockSlide";
		Transform grid = null;
		for (var i = 0; i < go.transform.childCount; i++)
		{
			// The loop does not stop at the first match, so if several children are named grid the
			// last one is used.
			if (go.transform.GetChild(i).name == "grid")
			{
				grid = go.transform.GetChild(i);
			}
		}
		// the board is 6x6 cells of 100 from the grid's origin; the exit is on the key's row 3, at the right
		var edge = new GameObject("edge", typeof(EdgeCollider2D));
		edge.transform.SetParent(grid, false);
		// The outline starts at (600,400) and runs round the top, left and bottom to (600,300).
		// That leaves only the right side between y 300 and 400 open. The exit box centred at
		// (650,350) fills the cell just past that gap, which is where Key's rightward cast looks
		// for an object named exit.
		edge.GetComponent<EdgeCollider2D>().points = new[] { new Vector2(600, 400), new Vector2(600, 600), new Vector2(0, 600),
			Vector2.zero, new Vector2(600, 0), new Vector2(600, 300) };
		var exit = new GameObject("exit", typeof(BoxCollider2D));
		exit.transform.SetParent(grid, false);
		exit.transform.localPosition = new Vector3(650, 350, 0);
		exit.GetComponent<BoxCollider2D>().size = new Vector2(100, 100);
	}
}
