/*
 * Gives an attached Canvas Camera.main when it has no world camera at start.
 */
using UnityEngine;

namespace RoadTrip2017.UI
{
	public class CanvasCameraHelper : MonoBehaviour
	{
		public void Start()
		{
			Canvas canvas = GetComponent<Canvas>();
			if (canvas != null && canvas.worldCamera == null)
			{
				canvas.worldCamera = Camera.main;
			}
		}
	}
}
