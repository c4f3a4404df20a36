/*
 * The key block. On each frame when it is idle and Col2 is below Board.Size, it casts right. It
 * raises ExitOpenEvent whenever the answer to "is the first hit named exit" changes; the null
 * start makes the first check fire too. After a move that brings Col2 to Board.Size or beyond, it
 * raises ExitEvent.
 */
using System;
using UnityEngine;

namespace RoadTrip2017.MiniGames.BlockSlide
{
	public class Key : Block
	{
		private bool? isExitOpen;

		public event Action<bool> ExitOpenEvent;
		public event Action<Key> ExitEvent;

		protected override void Update()
		{
			base.Update();
			if (IsMoving || Col2 >= Solver.Board.Size)
			{
				return;
			}
			var hit = Cast(Vector2.right);
			var isOpen = hit.collider != null && hit.collider.name == "exit";
			if (isOpen != isExitOpen)
			{
				isExitOpen = isOpen;
				if (ExitOpenEvent != null)
				{
					ExitOpenEvent(isOpen);
				}
			}
		}

		protected override void OnMoved()
		{
			if (Col2 >= Solver.Board.Size && ExitEvent != null)
			{
				ExitEvent(this);
			}
		}
	}
}
