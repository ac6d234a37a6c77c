/*
 * Small working replacement for the HOTween tween library, which no registry serves; own code,
 * written from the game's calls. A tween eases a float or Vector3 field or property of its target
 * by name (a Vector3 on a Quaternion property is taken as euler angles) and advances by
 * Time.deltaTime each frame through a hidden behaviour, so a stopped game freezes it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
	public enum EaseType { Linear, EaseOutQuad, EaseInOutQuad, EaseInOutElastic, EaseOutBounce, EaseInOutBounce }

	public enum LoopType { Restart, Yoyo }

	public class HOTween
	{
		static List<Tween> tweens = new List<Tween>();
		static HOTweenRunner runner;

		public static Tweener To(object target, float duration, TweenParms parms)
		{
			Tweener tweener = new Tweener(target, duration, parms);
			Add(tweener);
			return tweener;
		}

		/// <summary>Stops every tween and sequence.</summary>
		public static void Kill()
		{
			// HOTween.Kill returns the number of tweens it killed, but this one returns nothing.
			// It empties the one list, so sequences go too, and the tweens that were appended to
			// them.
			tweens.Clear();
		}

		internal static void Add(Tween tween)
		{
			// A runner destroyed with its scene takes its tweens with it.
			if (!runner)
			{
				tweens.Clear();
				runner = new GameObject("HOTween").AddComponent<HOTweenRunner>();
			}
			tweens.Add(tween);
		}

		internal static void Remove(Tween tween)
		{
			tweens.Remove(tween);
		}

		internal static void Update()
		{
			foreach (Tween tween in tweens.ToArray())
			{
				if (tweens.Contains(tween) && tween.Step(Time.deltaTime))
					tweens.Remove(tween);
			}
		}
	}

	class HOTweenRunner : MonoBehaviour
	{
		void Update()
		{
			HOTween.Update();
		}
	}

	public abstract class Tween
	{
		/// <summary>Advances by that many seconds; true once it has ended.</summary>
		internal abstract bool Step(float seconds);
	}

	public class TweenParms
	{
		internal List<KeyValuePair<string, object>> props = new List<KeyValuePair<string, object>>();
		internal List<bool> relative = new List<bool>();
		/// <summary>
		/// A tween given no Ease here moves linearly. In HOTween the default ease type is
		/// EaseOutQuad, so an unset tween there starts fast and slows towards its end.
		/// </summary>
		internal EaseType ease = EaseType.Linear;
		internal int loops = 1;
		internal LoopType loopType = LoopType.Restart;
		internal TweenDelegate.TweenCallback onStepComplete;
		internal TweenDelegate.TweenCallbackWParms onStepCompleteWParms;
		internal object[] onStepCompleteParms;

		public TweenParms Prop(string propName, object endValue) { return Prop(propName, endValue, false); }

		/// <summary>Relative: the end is the start plus endValue.</summary>
		public TweenParms Prop(string propName, object endValue, bool isRelative)
		{
			props.Add(new KeyValuePair<string, object>(propName, endValue));
			relative.Add(isRelative);
			return this;
		}

		public TweenParms Ease(EaseType easeType) { ease = easeType; return this; }

		/// <summary>-1 loops for ever.</summary>
		public TweenParms Loops(int count, LoopType type) { loops = count; loopType = type; return this; }

		public TweenParms OnStepComplete(TweenDelegate.TweenCallback callback) { onStepComplete = callback; return this; }

		public TweenParms OnStepComplete(TweenDelegate.TweenCallbackWParms callback, params object[] parms)
		{
			onStepCompleteWParms = callback;
			onStepCompleteParms = parms;
			return this;
		}
	}

	public class Tweener : Tween
	{
		object target;
		float duration, elapsed;
		int completedLoops;
		TweenParms parms;
		Vector3[] starts, ends;
		MemberInfo[] members;

		internal Tweener(object target, float duration, TweenParms parms)
		{
			this.target = target;
			this.duration = duration;
			this.parms = parms;
		}

		internal override bool Step(float seconds)
		{
			UnityEngine.Object unityTarget = target as UnityEngine.Object;
			if ((object)unityTarget != null && !unityTarget)
				return true;
			if (members == null)
				Begin();
			elapsed += seconds;
			bool loopEnded = elapsed >= duration;
			float t = loopEnded ? 1f : Eased(parms.ease, elapsed / duration);
			if (parms.loopType == LoopType.Yoyo && completedLoops % 2 == 1)
				t = 1f - t;
			for (int i = 0; i < members.Length; i++)
				Set(members[i], starts[i] + (ends[i] - starts[i]) * t);
			if (!loopEnded)
				return false;
			completedLoops++;
			elapsed = 0f;
			if (parms.onStepComplete != null)
				parms.onStepComplete();
			if (parms.onStepCompleteWParms != null)
				parms.onStepCompleteWParms(new TweenEvent(parms.onStepCompleteParms));
			return parms.loops != -1 && completedLoops >= parms.loops;
		}

		/// <summary>Reads the start values when the tween first runs.</summary>
		void Begin()
		{
			int count = parms.props.Count;
			members = new MemberInfo[count];
			starts = new Vector3[count];
			ends = new Vector3[count];
			for (int i = 0; i < count; i++)
			{
				string propName = parms.props[i].Key;
				members[i] = (MemberInfo)target.GetType().GetProperty(propName) ?? target.GetType().GetField(propName);
				starts[i] = Get(members[i]);
				object end = parms.props[i].Value;
				ends[i] = end is Vector3 ? (Vector3)end : new Vector3(Convert.ToSingle(end), 0, 0);
				if (parms.relative[i])
					ends[i] = starts[i] + ends[i];
			}
		}

		Vector3 Get(MemberInfo member)
		{
			object value = member is PropertyInfo ? ((PropertyInfo)member).GetValue(target) : ((FieldInfo)member).GetValue(target);
			if (value is Quaternion)
				return ((Quaternion)value).eulerAngles;
			return value is Vector3 ? (Vector3)value : new Vector3(Convert.ToSingle(value), 0, 0);
		}

		void Set(MemberInfo member, Vector3 value)
		{
			Type type = member is PropertyInfo ? ((PropertyInfo)member).PropertyType : ((FieldInfo)member).FieldType;
			object boxed = type == typeof(Quaternion) ? Quaternion.Euler(value) : type == typeof(Vector3) ? (object)value : value.x;
			if (member is PropertyInfo)
				((PropertyInfo)member).SetValue(target, boxed);
			else
				((FieldInfo)member).SetValue(target, boxed);
		}

		/// <summary>The standard easing curves, from 0 at t = 0 to 1 at t = 1.</summary>
		static float Eased(EaseType ease, float t)
		{
			switch (ease)
			{
				case EaseType.EaseOutQuad:
					return -t * (t - 2f);
				case EaseType.EaseInOutQuad:
					return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
				case EaseType.EaseInOutElastic:
					if (t <= 0f || t >= 1f)
						return t;
					float period = 0.45f, s = period / 4f, u = t * 2f - 1f;
					float wave = (float)Math.Sin((u - s) * 2f * Math.PI / period);
					return u < 0f ? -0.5f * (float)Math.Pow(2, 10 * u) * wave : 0.5f * (float)Math.Pow(2, -10 * u) * wave + 1f;
				case EaseType.EaseOutBounce:
					return OutBounce(t);
				case EaseType.EaseInOutBounce:
					return t < 0.5f ? (1f - OutBounce(1f - 2f * t)) * 0.5f : OutBounce(2f * t - 1f) * 0.5f + 0.5f;
			}
			return t;
		}

		static float OutBounce(float t)
		{
			if (t < 1f / 2.75f)
				return 7.5625f * t * t;
			if (t < 2f / 2.75f)
				return 7.5625f * (t -= 1.5f / 2.75f) * t + 0.75f;
			if (t < 2.5f / 2.75f)
				return 7.5625f * (t -= 2.25f / 2.75f) * t + 0.9375f;
			return 7.5625f * (t -= 2.625f / 2.75f) * t + 0.984375f;
		}
	}

	public class SequenceParms
	{
	}

	/// <summary>Runs the appended tweens one after another.</summary>
	public class Sequence : Tween
	{
		List<Tweener> items = new List<Tweener>();

		public Sequence(SequenceParms parms)
		{
		}

		public void Append(Tweener tweener)
		{
			HOTween.Remove(tweener);
			items.Add(tweener);
		}

		public void Play()
		{
			HOTween.Add(this);
		}

		internal override bool Step(float seconds)
		{
			while (items.Count > 0 && items[0].Step(seconds))
			{
				items.RemoveAt(0);
				seconds = 0f;
			}
			return items.Count == 0;
		}
	}
}
