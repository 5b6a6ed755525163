// Stand-in for the Thread Ninja plug-in (CielaSpike): a coroutine started with
// StartCoroutineAsync runs on the engine's frame loop, and its Ninja.JumpBack and
// Ninja.JumpToUnity yields (a move to a background thread and back) go on at once, in the same
// frame. Everything else it yields is handed to the frame loop as a plain coroutine's would be.
using System.Collections;
using UnityEngine;

namespace CielaSpike
{
	public static class Ninja
	{
		public static readonly object JumpBack = new object();
		public static readonly object JumpToUnity = new object();
	}

	public static class ThreadNinjaMonoBehaviourExtensions
	{
		public static Coroutine StartCoroutineAsync(this MonoBehaviour behaviour, IEnumerator routine)
		{
			return behaviour.StartCoroutine(SkipJumps(routine));
		}

		static IEnumerator SkipJumps(IEnumerator routine)
		{
			while (routine.MoveNext())
			{
				object current = routine.Current;
				if (current == Ninja.JumpBack || current == Ninja.JumpToUnity) continue;
				yield return current;
			}
		}
	}
}
