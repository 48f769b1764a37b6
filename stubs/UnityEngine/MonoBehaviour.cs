// Stand-in for the Unity engine (UnityEngine): MonoBehaviour, coroutines and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		// Lifecycle: Awake sent; OnEnable sent (and no OnDisable since); Start sent.
		internal bool m_Awoken, m_Running, m_Started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) throw new ArgumentNullException("routine");
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			return Coroutine.Start(this, routine);
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	// A running coroutine. The engine resumes it each frame when what it yielded is over: null (the next
	// frame), WaitForSeconds (engine time), WaitForEndOfFrame, a Coroutine or IEnumerator (run nested,
	// waited for), an AsyncOperation (until done).
	public sealed class Coroutine : YieldInstruction
	{
		internal static readonly List<Coroutine> s_All = new List<Coroutine>();

		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal bool m_Done;
		int m_ResumeFrame;
		float m_ResumeTime = float.NegativeInfinity;
		bool m_EndOfFrame;
		Coroutine m_Nested, m_Waiter;
		AsyncOperation m_Op;

		Coroutine() { }

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine { m_Owner = owner, m_Routine = routine };
			s_All.Add(c);
			c.Step();
			return c;
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (Coroutine c in s_All) if (c.m_Owner == (object)owner) c.m_Done = true;
		}

		void Step()
		{
			while (!m_Done)
			{
				bool more;
				try { more = m_Routine.MoveNext(); }
				catch (Exception e) { m_Done = true; Debug.LogException(e); return; }
				if (!more) { Finish(); return; }
				object y = m_Routine.Current;
				m_ResumeFrame = Time.frameCount + 1;
				m_ResumeTime = float.NegativeInfinity;
				m_EndOfFrame = false;
				m_Nested = null; m_Op = null;
				if (y is WaitForSeconds) m_ResumeTime = Time.time + ((WaitForSeconds)y).m_Seconds;
				else if (y is WaitForEndOfFrame) m_EndOfFrame = true;
				else if (y is AsyncOperation) m_Op = (AsyncOperation)y;
				else if (y is Coroutine) m_Nested = (Coroutine)y;
				else if (y is IEnumerator) m_Nested = Start(m_Owner, (IEnumerator)y);
				if (m_Nested != null && m_Nested.m_Done) continue;
				if (m_Nested != null) m_Nested.m_Waiter = this;
				if (m_Op != null && m_Op.isDone) continue;
				return;
			}
		}

		// A coroutine waiting for this one goes on at once (in the same frame).
		void Finish()
		{
			m_Done = true;
			Coroutine w = m_Waiter;
			m_Waiter = null;
			if (w != null && !w.m_Done && w.m_Nested == this && w.m_Owner && w.m_Owner.gameObject.activeInHierarchy) w.Step();
		}

		bool Ready(bool endOfFrame)
		{
			if (m_EndOfFrame || endOfFrame) return m_EndOfFrame && endOfFrame;
			if (m_Nested != null) return m_Nested.m_Done;
			if (m_Op != null) return m_Op.isDone;
			if (m_ResumeTime > float.NegativeInfinity) return Time.time >= m_ResumeTime;
			return Time.frameCount >= m_ResumeFrame;
		}

		// After Update, or at the end of the frame.
		internal static void ResumeAll(bool endOfFrame)
		{
			Coroutine[] now = s_All.ToArray();
			foreach (Coroutine c in now)
			{
				if (c.m_Done) continue;
				if (!c.m_Owner || !c.m_Owner.gameObject.activeInHierarchy) { c.m_Done = true; continue; }
				if (c.Ready(endOfFrame)) c.Step();
			}
			s_All.RemoveAll(c => c.m_Done);
		}
	}
}
