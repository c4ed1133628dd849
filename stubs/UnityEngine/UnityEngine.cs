// Stand-in for the Unity engine, not the engine: only the members that the dragon scripts call,
// what a host needs to set a scene up, and one small frame loop. Clips are names; nothing is rendered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Numerics = System.Numerics;

namespace UnityEngine
{
	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		internal Vector3(Numerics.Vector3 v) : this(v.X, v.Y, v.Z) { }
		internal Numerics.Vector3 Num => new Numerics.Vector3(x, y, z);
		public static float Distance(Vector3 a, Vector3 b) => Numerics.Vector3.Distance(a.Num, b.Num);
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.Num + b.Num);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.Num - b.Num);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.Num * d);
		public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
	}

	public struct Quaternion
	{
		internal Numerics.Quaternion q;
		internal Quaternion(Numerics.Quaternion q) => this.q = q;
		public static Quaternion Slerp(Quaternion a, Quaternion b, float t) =>
			new Quaternion(Numerics.Quaternion.Slerp(a.q, b.q, Math.Clamp(t, 0f, 1f)));
		// The rotation that turns (0,0,1) onto forward, with world up (0,1,0).
		public static Quaternion LookRotation(Vector3 forward)
		{
			// CreateWorld turns (0,0,1) onto its negated forward argument.
			var m = Numerics.Matrix4x4.CreateWorld(Numerics.Vector3.Zero, -forward.Num, Numerics.Vector3.UnitY);
			return new Quaternion(Numerics.Quaternion.CreateFromRotationMatrix(m));
		}
	}

	public static class Time { public static float deltaTime; }

	public static class Debug { public static void Log(object message) => Console.WriteLine(message); }

	public class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) => this.seconds = seconds;
	}

	public enum PlayMode { StopAll }

	public class AnimationClip { public string name; }

	public class AnimationState { public AnimationClip clip; }

	public class Transform
	{
		public Vector3 position;
		public Quaternion rotation = new Quaternion(Numerics.Quaternion.Identity);
		public Vector3 forward => new Vector3(Numerics.Vector3.Transform(Numerics.Vector3.UnitZ, rotation.q));
	}

	public class GameObject
	{
		public Transform transform = new Transform();
		internal readonly List<Component> components = new List<Component>();
		public T AddComponent<T>() where T : Component, new()
		{
			var component = new T { gameObject = this };
			components.Add(component);
			// Only Start and Update are called, from FrameLoop.Step; unlike Unity, which calls
			// Awake inside AddComponent, this stub never calls Awake.
			if (component is MonoBehaviour behaviour) FrameLoop.Add(behaviour);
			return component;
		}
	}

	public class Component
	{
		internal GameObject gameObject;
		public T GetComponent<T>() => gameObject.components.OfType<T>().FirstOrDefault();
	}

	public class Animation : Component
	{
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		string playing;
		public AnimationClip clip;
		public AnimationState this[string name] => states[name];
		public void AddClip(AnimationClip clip, string newName) => states[newName] = new AnimationState { clip = clip };
		/// <summary>
		/// This stub only records the name, ignoring fadeLength and mode, so IsPlaying is true for
		/// the last name passed and no other; Unity blends over fadeLength and can report several
		/// states playing at once.
		/// </summary>
		public void CrossFade(string animation, float fadeLength, PlayMode mode) => playing = animation;
		public bool IsPlaying(string name) => playing == name;
	}

	public class MonoBehaviour : Component
	{
		public void StartCoroutine(IEnumerator routine) => FrameLoop.Resume(routine);
	}

	// The host's frame loop: Start once before the first Update, then Update, then the
	// coroutines whose WaitForSeconds has run out in game time.
	public static class FrameLoop
	{
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
		static readonly List<(IEnumerator routine, double wake)> waiting = new List<(IEnumerator, double)>();
		static double now;

		internal static void Add(MonoBehaviour behaviour) => behaviours.Add(behaviour);

		internal static void Resume(IEnumerator routine)
		{
			if (routine.MoveNext())
				waiting.Add((routine, now + ((routine.Current as WaitForSeconds)?.seconds ?? 0)));
		}

		public static void Step(float deltaTime)
		{
			Time.deltaTime = deltaTime;
			now += deltaTime;
			foreach (var behaviour in behaviours.ToArray())
			{
				if (started.Add(behaviour)) Call(behaviour, "Start");
				Call(behaviour, "Update");
			}
			foreach (var wait in waiting.ToArray())
				if (wait.wake <= now)
				{
					waiting.Remove(wait);
					Resume(wait.routine);
				}
		}

		static void Call(MonoBehaviour behaviour, string method) => behaviour.GetType()
			.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, null);

		// Empties the scene, as loading a new one does.
		public static void Clear()
		{
			behaviours.Clear();
			started.Clear();
			waiting.Clear();
		}
	}
}
