// Stand-in of the Unity engine: the values a coroutine yields.
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction { }

	/// The handle StartCoroutine returns; yielding it waits for that coroutine to end.
	public sealed class Coroutine : YieldInstruction
	{
		internal bool m_Done;
		internal Coroutine() { }
	}

	public class AsyncOperation : YieldInstruction
	{
		public virtual bool isDone { get { return true; } }
		public virtual float progress { get { return isDone ? 1f : 0f; } }
	}

	/// Waits while keepWaiting is true: the frame loop runs it as a nested IEnumerator.
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }
}
