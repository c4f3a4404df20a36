// Stands in for GameKit (the studio's helper library): yield helpers, a background thread, screen changes, Shuffle
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;

namespace GameKit.Misc
{
	public static class YieldHelpers
	{
		private static readonly Dictionary<float, WaitForSeconds> waits = new Dictionary<float, WaitForSeconds>();

		public static readonly WaitForEndOfFrame EndOfFrame = new WaitForEndOfFrame();

		public static WaitForSeconds Get(float seconds)
		{
			WaitForSeconds wait;
			if (!waits.TryGetValue(seconds, out wait))
			{
				wait = new WaitForSeconds(seconds);
				waits[seconds] = wait;
			}

			return wait;
		}
	}

	public class UnityThread
	{
		private readonly Thread thread;
		private bool isAborted;

		public UnityThread(Action action)
		{
			thread = new Thread(() => action()) { IsBackground = true };
		}

		public bool IsAlive { get { return !isAborted && thread.IsAlive; } }

		public void Start()
		{
			thread.Start();
		}

		public void Abort()
		{
			isAborted = true;
		}
	}

	public static class ScreenUtility
	{
		public static Resolution GetResolution(bool fullScreen)
		{
			var resolution = Screen.currentResolution;
			if (fullScreen != Screen.fullScreen)
			{
				resolution.width = fullScreen ? resolution.width * 4 / 3 : resolution.width * 3 / 4;
				resolution.height = fullScreen ? resolution.height * 4 / 3 : resolution.height * 3 / 4;
			}

			return resolution;
		}

		public static IEnumerator WaitForScreenChange(int width, int height, bool fullScreen)
		{
			Screen.SetResolution(width, height, fullScreen);
			while (Screen.width != width || Screen.height != height || Screen.fullScreen != fullScreen)
			{
				yield return null;
			}
		}
	}
}

namespace GameKit.Collections
{
	public static class EnumerableExtensions
	{
		public static IEnumerable<T> Shuffle<T>(this IEnumerable<T> source, System.Random random)
		{
			var items = source.ToArray();
			for (var i = items.Length - 1; i > 0; i--)
			{
				var j = random.Next(i + 1);
				var item = items[i];
				items[i] = items[j];
				items[j] = item;
			}

			return items;
		}
	}
}
