/*
 * Serializable map entry: name, thumbnail sprite and text id, read-only once loaded.
 */
using System;
using UnityEngine;

namespace RoadTrip2017.Game
{
	[Serializable]
	public class MapInfo
	{
		[SerializeField] private string name;
		[SerializeField] private Sprite thumbSprite;
		[SerializeField] private string textId;

		public string Name { get { return name; } }
		public Sprite ThumbSprite { get { return thumbSprite; } }
		public string TextId { get { return textId; } }
	}
}
