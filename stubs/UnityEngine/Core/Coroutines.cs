// Stand-in for Unity coroutines (Unity engine): Coroutine, YieldInstruction, WaitFor*, CustomYieldInstruction, AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;

		public WaitForSeconds(float seconds)
		{
			m_Seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool m_Done;

		public bool isDone
		{
			get { return m_Done; }
		}

		public float progress
		{
			// In this stub progress is only 0 until the queued scene request runs and then 1.
			// Unity's progress rises in steps during a load, and Unity's AsyncOperation also has
			// allowSceneActivation and a completed event, which this stub lacks.
			get { return m_Done ? 1f : 0f; }
		}
	}

	// Run like a nested coroutine: asked every frame (and once right away) whether to keep waiting.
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

		public virtual void Reset()
		{
		}
	}

	public sealed class WaitForSecondsRealtime : CustomYieldInstruction
	{
		readonly float m_Seconds;
		double m_Until = -1;

		public WaitForSecondsRealtime(float time)
		{
			m_Seconds = time;
		}

		// Unscaled time, so it runs out while timeScale is 0.
		public override bool keepWaiting
		{
			get
			{
				if (m_Until < 0)
				{
					m_Until = Time.s_Realtime + m_Seconds;
				}
				if (Time.s_Realtime < m_Until)
				{
					return true;
				}
				m_Until = -1;
				return false;
			}
		}
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;

		public WaitUntil(Func<bool> predicate)
		{
			m_Predicate = predicate;
		}

		public override bool keepWaiting
		{
			get { return !m_Predicate(); }
		}
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;

		public WaitWhile(Func<bool> predicate)
		{
			m_Predicate = predicate;
		}

		public override bool keepWaiting
		{
			get { return m_Predicate(); }
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal const int AfterUpdate = 0, EndOfFrame = 1, Fixed = 2;
		internal static readonly List<Coroutine> s_All = new List<Coroutine>();

		readonly MonoBehaviour m_Owner;
		readonly IEnumerator m_Routine;
		readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		object m_Wait;
		int m_WaitFrame;
		double m_WaitUntil;
		internal bool m_Done;

		Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_Owner = owner;
			m_Routine = routine;
			m_Stack.Push(routine);
		}

		// Runs at once up to the first yield, as Unity does; an inactive object cannot start one.
		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null)
			{
				throw new NullReferenceException("routine is null");
			}
			if (owner.m_Destroyed || !owner.m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(owner, routine);
			s_All.Add(c);
			c.Step();
			return c;
		}

		// routine: an IEnumerator or a Coroutine of the owner; null stops all of the owner's coroutines.
		internal static void Stop(MonoBehaviour owner, object routine)
		{
			foreach (Coroutine c in s_All)
			{
				if (c.m_Owner == (object)owner && (routine == null || routine == c || routine == c.m_Routine))
				{
					c.m_Done = true;
				}
			}
		}

		void Step()
		{
			while (!m_Done)
			{
				IEnumerator top = m_Stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					m_Done = true;
					return;
				}
				if (m_Done)
				{
					return;
				}
				if (!moved)
				{
					m_Stack.Pop();
					if (m_Stack.Count == 0)
					{
						m_Done = true;
						ResumeWaiters();
					}
					continue;
				}
				object yielded = top.Current;
				if (yielded is IEnumerator nested)
				{
					m_Stack.Push(nested);
					continue;
				}
				m_Wait = yielded;
				m_WaitFrame = Time.frameCount;
				if (yielded is WaitForSeconds seconds)
				{
					m_WaitUntil = Time.s_Time + seconds.m_Seconds;
				}
				return;
			}
		}

		// A coroutine that yielded this one goes on as soon as it ends.
		void ResumeWaiters()
		{
			foreach (Coroutine c in s_All.ToArray())
			{
				if (c.m_Wait == this && !c.m_Done)
				{
					c.m_Wait = null;
					c.Step();
				}
			}
		}

		bool Ready(int phase)
		{
			switch (m_Wait)
			{
				case WaitForEndOfFrame _:
					return phase == EndOfFrame;
				case WaitForFixedUpdate _:
					return phase == Fixed;
				case WaitForSeconds _:
					return phase == AfterUpdate && Time.frameCount > m_WaitFrame && Time.s_Time >= m_WaitUntil;
				case Coroutine other:
					return phase == AfterUpdate && other.m_Done;
				case AsyncOperation operation:
					return phase == AfterUpdate && operation.m_Done;
				default:
					return phase == AfterUpdate && Time.frameCount > m_WaitFrame;
			}
		}

		// Each coroutine waiting when the phase begins is looked at once.
		internal static void Resume(int phase)
		{
			int count = s_All.Count;
			for (int i = 0; i < count; i++)
			{
				Coroutine c = s_All[i];
				if (!c.m_Done && c.Ready(phase))
				{
					c.Step();
				}
			}
			s_All.RemoveAll(c => c.m_Done);
		}
	}
}
