// Stand-in for DOTween (DG.Tweening): the tweens the game calls move their value over game time once
// Play()ed, driven each frame by one engine object.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public enum Ease
	{
		OutQuad,
		OutBack,
		OutQuart
	}

	public enum LoopType
	{
		Restart,
		Yoyo
	}

	public class Tween
	{
		readonly Component _target;
		readonly float _duration;
		readonly Func<Action<float>> _begin;
		Action<float> _apply;
		float _elapsed;
		Ease _ease = Ease.OutQuad;
		int _loops = 1;
		LoopType _loopType;

		/// <summary>begin reads the start value when the tween is played and gives the setter.</summary>
		internal Tween (Component target, float duration, Func<Action<float>> begin)
		{
			_target = target;
			_duration = duration;
			_begin = begin;
		}

		public Tween SetEase (Ease ease)
		{
			_ease = ease;
			return this;
		}

		public Tween SetLoops (int loops, LoopType loopType)
		{
			_loops = loops;
			_loopType = loopType;
			return this;
		}

		/// <summary>
		/// Unlike DOTween, where a new tween starts by itself unless autoplay is turned off, a
		/// tween here stays still until this is called.
		/// </summary>
		public Tween Play ()
		{
			if (_apply == null) {
				_apply = _begin ();
				TweenDriver.Start (this);
			}
			return this;
		}

		/// <summary>Moves the tween on; false once it is complete or its target is destroyed.</summary>
		internal bool Step (float deltaTime)
		{
			if (_target.gameObject._destroyed) {
				return false;
			}
			_elapsed += deltaTime;
			float total = _duration > 0 ? _elapsed / _duration : float.MaxValue;
			bool done = _loops >= 0 && total >= _loops;
			int loop = done ? _loops - 1 : (int)total;
			float t = done ? 1 : total - loop;
			if (_loopType == LoopType.Yoyo && loop % 2 == 1) {
				t = 1 - t;
			}
			_apply (Evaluate (t));
			return !done;
		}

		float Evaluate (float t)
		{
			float u = 1 - t;
			switch (_ease) {
			case Ease.OutBack:
				return 1 + 2.70158f * (t - 1) * (t - 1) * (t - 1) + 1.70158f * (t - 1) * (t - 1);
			case Ease.OutQuart:
				return 1 - u * u * u * u;
			default:
				return 1 - u * u;
			}
		}
	}

	/// <summary>The engine object that moves every playing tween each frame.</summary>
	public class TweenDriver : MonoBehaviour
	{
		internal static readonly List<Tween> Tweens = new List<Tween> ();
		static GameObject _host;

		internal static void Start (Tween tween)
		{
			if (_host == null || _host._destroyed || !Engine.All.Contains (_host)) {
				_host = new GameObject ("[DOTween]");
				_host.AddComponent<TweenDriver> ();
			}
			Tweens.Add (tween);
		}

		private void Update ()
		{
			foreach (Tween tween in Tweens.ToList ()) {
				if (!tween.Step (Time.deltaTime)) {
					Tweens.Remove (tween);
				}
			}
		}
	}

	public static class ShortcutExtensions
	{
		static Vector3 Lerp (Vector3 a, Vector3 b, float t) => a + (b - a) * t;

		public static Tween DOLocalMove (this Transform target, Vector3 endValue, float duration) =>
			new Tween (target, duration, () => {
				Vector3 from = target.localPosition;
				return t => target.localPosition = Lerp (from, endValue, t);
			});

		public static Tween DOScale (this Transform target, Vector3 endValue, float duration) =>
			new Tween (target, duration, () => {
				Vector3 from = target.localScale;
				return t => target.localScale = Lerp (from, endValue, t);
			});

		public static Tween DOAnchorPos (this RectTransform target, Vector2 endValue, float duration) =>
			new Tween (target, duration, () => {
				Vector3 from = target.anchoredPosition;
				return t => target.anchoredPosition = Lerp (from, endValue, t);
			});

		static Tween ColorTo (Component target, Func<Color> get, Action<Color> set, Color endValue, float duration) =>
			new Tween (target, duration, () => {
				Color from = get ();
				return t => set (Color.LerpUnclamped (from, endValue, t));
			});

		public static Tween DOColor (this Graphic target, Color endValue, float duration) =>
			ColorTo (target, () => target.color, c => target.color = c, endValue, duration);

		public static Tween DOColor (this SpriteRenderer target, Color endValue, float duration) =>
			ColorTo (target, () => target.color, c => target.color = c, endValue, duration);

		public static Tween DOFade (this CanvasGroup target, float endValue, float duration) =>
			new Tween (target, duration, () => {
				float from = target.alpha;
				return t => target.alpha = from + (endValue - from) * t;
			});
	}
}
