/*
 * Serializable bonus entry pairing a PuzzleMode with its layout asset's Resources path.
 */
using System;
using UnityEngine;

namespace RoadTrip2017.Game
{
	[Serializable]
	public class PuzzleLevelInfo
	{
		[SerializeField] private PuzzleMode puzzleMode;
		[SerializeField] private string resourcePath;

		public PuzzleMode PuzzleMode { get { return puzzleMode; } }
		public string ResourcePath { get { return resourcePath; } }
	}
}
