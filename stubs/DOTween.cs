// Stand-in for DOTween (DG.Tweening): the transform tweens the game's scripts use, advanced by the
// engine stand-in every frame in scaled time, also while their target is inactive.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
	public enum Ease
	{
		Linear
	}

	public enum LoopType
	{
		Yoyo
	}

	public enum LogBehaviour
	{
		ErrorsOnly
	}

	public delegate void TweenCallback ();

	public static class DOTween
	{
		internal static List<Tweener> tweens = new List<Tweener> ();

		public static void Init (bool recycleAllByDefault, bool useSafeMode, LogBehaviour logBehaviour)
		{
		}

		internal static void Update (float deltaTime)
		{
			foreach (var t in tweens.ToList ())
				if (tweens.Contains (t))
					t.Step (deltaTime);
		}
	}

	public class Tweener
	{
		internal Transform target;
		internal float duration;
		internal bool paused, relative;
		// Reads the start value when the tween first runs and gives the setter for a position 0..1.
		internal Func<Tweener, Action<float>> setup;
		Action<float> apply;
		float elapsed;
		int loops = 1;
		TweenCallback complete;

		// Linear is the only ease here, and every tween runs linearly.
		public Tweener SetEase (Ease ease) => this;

		public Tweener SetRelative ()
		{
			relative = true;
			return this;
		}

		// -1 loops for ever; Yoyo is the only loop type.
		public Tweener SetLoops (int loops, LoopType loopType)
		{
			this.loops = loops;
			return this;
		}

		public Tweener OnComplete (TweenCallback action)
		{
			complete = action;
			return this;
		}

		internal void Step (float deltaTime)
		{
			if (paused)
				return;
			apply ??= setup (this);
			elapsed += deltaTime;
			float k = elapsed / duration;
			bool end = loops >= 0 && k >= loops;
			if (end)
				k = loops;
			k %= 2f;
			apply (k > 1f ? 2f - k : k);
			if (end) {
				DOTween.tweens.Remove (this);
				complete?.Invoke ();
			}
		}
	}

	public static class ShortcutExtensions
	{
		static Tweener Add (Transform target, float duration, Func<Tweener, Action<float>> setup)
		{
			var t = new Tweener { target = target, duration = duration, setup = setup };
			DOTween.tweens.Add (t);
			return t;
		}

		static Tweener Move (Transform target, bool x, float to, float duration)
		{
			return Add (target, duration, t => {
				float from = x ? target.position.x : target.position.y, end = t.relative ? from + to : to;
				return k => {
					var p = target.position;
					if (x)
						p.x = from + (end - from) * k;
					else
						p.y = from + (end - from) * k;
					target.position = p;
				};
			});
		}

		public static Tweener DOMoveX (this Transform target, float to, float duration) => Move (target, true, to, duration);

		public static Tweener DOMoveY (this Transform target, float to, float duration) => Move (target, false, to, duration);

		// Swells and shrinks the scale vibrato times, fading out, and leaves it where it was.
		public static Tweener DOShakeScale (this Transform target, float duration, float strength, int vibrato, float randomness)
		{
			return Add (target, duration, t => {
				var from = target.localScale;
				return k => target.localScale = from + new Vector3 (1, 1, 1) * (strength * (1f - k) * MathF.Sin (k * vibrato * MathF.PI));
			});
		}

		public static void DOPause (this Transform target) => DOTween.tweens.FindAll (t => t.target == target).ForEach (t => t.paused = true);

		public static void DOPlay (this Transform target) => DOTween.tweens.FindAll (t => t.target == target).ForEach (t => t.paused = false);

		// A killed tween never calls OnComplete.
		public static void DOKill (this Transform target) => DOTween.tweens.RemoveAll (t => t.target == target);
	}
}
