// Stand-in for the engine's coroutine types (UnityEngine): Coroutine, WaitForSeconds, AsyncOperation
// and CustomYieldInstruction, scheduled by EngineHost.
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal bool m_Done;
		internal object m_Wait;
		int m_WaitFrame;
		float m_WaitUntil;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_Owner = owner;
			m_Routine = routine;
		}

		internal void Stop()
		{
			m_Done = true;
			EngineHost.Unschedule(this);
		}

		internal void Wait(object instruction)
		{
			m_Wait = instruction;
			m_WaitFrame = Time.frameCount;
			WaitForSeconds seconds = instruction as WaitForSeconds;
			if (seconds != null)
				m_WaitUntil = Time.time + seconds.m_Seconds;
		}

		// Every wait lasts at least until the next frame.
		internal bool IsReady()
		{
			if (!Object.IsAlive(m_Owner) || !m_Owner.gameObject.activeInHierarchy)
			{
				Stop();
				return false;
			}
			if (Time.frameCount <= m_WaitFrame)
				return false;
			if (m_Wait is WaitForSeconds)
				return Time.time >= m_WaitUntil;
			Coroutine other = m_Wait as Coroutine;
			if (other != null)
				return other.m_Done;
			AsyncOperation op = m_Wait as AsyncOperation;
			if (op != null)
				return op.isDone;
			return true;
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;

		public WaitForSeconds(float seconds)
		{
			m_Seconds = seconds;
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}

	// A yield instruction that waits while keepWaiting holds (run as a nested coroutine).
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			return keepWaiting;
		}

		public void Reset()
		{
		}
	}
}
