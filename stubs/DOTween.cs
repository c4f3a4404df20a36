// Stands in for DOTween (DG.Tweening): tweens that interpolate on the engine's frames, driven by a hidden behaviour
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	public enum Ease { OutQuad }

	public abstract class Tween
	{
		internal float duration;
		internal float elapsed;
		internal TweenCallback onComplete;
		internal Sequence owner;
		internal float position;
		private readonly int frame = Time.frameCount;
		private bool isPaused;
		private bool isDone;

		protected Tween()
		{
			DOTween.Add(this);
		}

		public bool IsActive() { return !isDone; }
		public void Pause() { isPaused = true; }
		public void Play() { isPaused = false; }
		public void Kill() { isDone = true; }
		public CustomYieldInstruction WaitForCompletion() { return new WaitForTween { tween = this }; }

		internal abstract void Goto(float time);
		internal abstract bool Gone();

		internal bool Step()
		{
			isDone |= Gone();
			if (!isDone && owner == null && !isPaused && Time.frameCount > frame)
			{
				elapsed += Time.deltaTime;
				Advance();
			}

			return !isDone && owner == null;
		}

		internal void Advance()
		{
			Goto(Math.Min(elapsed, duration));
			if (elapsed >= duration)
			{
				isDone = true;
				onComplete?.Invoke();
			}
		}

		private sealed class WaitForTween : CustomYieldInstruction
		{
			internal Tween tween;

			public override bool keepWaiting { get { return tween.IsActive(); } }
		}
	}

	public class Tweener : Tween
	{
		private readonly Object target;
		private readonly Func<object, Action<float>> make;
		private Action<float> apply;

		internal Tweener(Object target, float duration, Func<object, Action<float>> make)
		{
			this.target = target;
			this.duration = duration;
			this.make = make;
		}

		public Tweener ChangeStartValue(object newStartValue, float newDuration = -1)
		{
			duration = newDuration < 0 ? duration : newDuration;
			elapsed = 0;
			apply = make(newStartValue);
			apply(0);
			return this;
		}

		internal override bool Gone() { return target == null; }

		internal override void Goto(float time)
		{
			apply = apply ?? make(null);
			apply(DOTween.Evaluate(time < duration ? time / duration : 1));
		}
	}

	public sealed class Sequence : Tween
	{
		private readonly List<Tween> tweens = new List<Tween>();

		public Sequence Append(Tween tween)
		{
			tween.owner = this;
			tween.position = duration;
			tweens.Add(tween);
			duration += tween.duration;
			return this;
		}

		public Sequence AppendInterval(float interval)
		{
			duration += interval;
			return this;
		}

		public Sequence PrependInterval(float interval)
		{
			tweens.ForEach(tween => tween.position += interval);
			duration += interval;
			return this;
		}

		internal override void Goto(float time)
		{
			foreach (var tween in tweens)
			{
				if (time >= tween.position && tween.IsActive())
				{
					tween.elapsed = time - tween.position;
					tween.Advance();
				}
			}
		}

		internal override bool Gone() { return tweens.Exists(tween => tween.Gone()); }
	}

	public static class DOTween
	{
		private static readonly List<Tween> tweens = new List<Tween>();
		private static Driver driver;

		public static Sequence Sequence()
		{
			return new Sequence();
		}

		internal static void Add(Tween tween)
		{
			if (driver == null)
			{
				var go = new GameObject("[DOTween]");
				driver = go.AddComponent<Driver>();
				Object.DontDestroyOnLoad(go);
			}

			tweens.Add(tween);
		}

		internal static void Reset()
		{
			tweens.Clear();
			driver = null;
		}

		internal static float Evaluate(float p)
		{
			return 1 - (1 - p) * (1 - p);
		}

		private sealed class Driver : MonoBehaviour
		{
			private void Update()
			{
				foreach (var tween in tweens.ToArray())
				{
					if (!tween.Step())
					{
						tweens.Remove(tween);
					}
				}
			}
		}
	}

	public static class TweenSettingsExtensions
	{
		/// <summary>
		/// The ease argument is ignored; every tween here follows the fixed quadratic ease-out in
		/// Evaluate, whereas DOTween applies whichever ease it is given.
		/// </summary>
		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			return t;
		}

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onComplete = action;
			return t;
		}
	}

	public static class ShortcutExtensions
	{
		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
		{
			return To(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, (a, b, p) => a + (b - a) * p);
		}

		public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
		{
			return To(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, (a, b, p) => a + (b - a) * p);
		}

		public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
		{
			return To(target, () => target.alpha, v => target.alpha = v, endValue, duration, Lerp);
		}

		public static Tweener DOFade(this Graphic target, float endValue, float duration)
		{
			return To(target, () => target.color.a, v => target.color = new Color(target.color.r, target.color.g, target.color.b, v), endValue, duration, Lerp);
		}

		public static Tweener DOFillAmount(this Image target, float endValue, float duration)
		{
			return To(target, () => target.fillAmount, v => target.fillAmount = v, endValue, duration, Lerp);
		}

		private static float Lerp(float a, float b, float p)
		{
			return a + (b - a) * p;
		}

		private static Tweener To<T>(Object target, Func<T> getter, Action<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
		{
			return new Tweener(target, duration, start =>
			{
				var a = start == null ? getter() : (T)start;
				return p => setter(lerp(a, endValue, p));
			});
		}
	}
}
