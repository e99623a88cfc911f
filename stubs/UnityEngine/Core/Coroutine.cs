// Stand-in for Unity's coroutines: Coroutine, the yield instructions, and the runner that the frame loop drives.
using System;
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	// The coroutine waits while keepWaiting is true (checked once a frame, after Update).
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal enum Phase { Fixed, Update, EndOfFrame }

		static int passCount;

		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done;
		object waitingFor;
		int yieldFrame;
		float resumeAt;
		int lastPass = -1;
		Coroutine parent;   // the coroutine waiting for this one to end

		Coroutine() { }

		// Runs the first step at once, like Unity.
		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("StartCoroutine: routine is null");
			if (!owner.gameObjectField.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine();
			c.owner = owner;
			c.routine = routine;
			Engine.coroutines.Add(c);
			c.Step();
			return c;
		}

		void Step()
		{
			lastPass = passCount;
			object current;
			try
			{
				if (!routine.MoveNext()) { Finish(); return; }
				current = routine.Current;
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				Finish();
				return;
			}
			if (done) return;   // stopped from inside its own step
			yieldFrame = Time.frameCount;
			waitingFor = current;
			if (current is WaitForSeconds)
				resumeAt = Time.time + ((WaitForSeconds)current).seconds;
			else if (current is IEnumerator && !(current is CustomYieldInstruction))
				waitingFor = Start(owner, (IEnumerator)current);
			Coroutine child = waitingFor as Coroutine;
			if ((object)child != null && !child.done) child.parent = this;
		}

		void Finish()
		{
			done = true;
			if ((object)parent != null && !parent.done && ReferenceEquals(parent.waitingFor, this))
				parent.Step();   // the waiting coroutine goes on at once
		}

		bool IsReady(Phase phase)
		{
			if (waitingFor is WaitForEndOfFrame) return phase == Phase.EndOfFrame;
			if (waitingFor is WaitForFixedUpdate) return phase == Phase.Fixed && Time.frameCount > yieldFrame;
			if (phase != Phase.Update || Time.frameCount <= yieldFrame) return false;
			if (waitingFor is WaitForSeconds) return Time.time >= resumeAt;
			if (waitingFor is Coroutine) return ((Coroutine)waitingFor).done;
			if (waitingFor is CustomYieldInstruction) return !((CustomYieldInstruction)waitingFor).keepWaiting;
			return true;
		}

		// Resumes every coroutine whose wait is over in this phase of the frame.
		internal static void RunPhase(Phase phase)
		{
			passCount++;
			foreach (Coroutine c in Engine.coroutines.ToArray())
			{
				if (c.done || c.lastPass == passCount) continue;
				if (c.owner.destroyed || !c.owner.gameObjectField.activeInHierarchy) { c.done = true; continue; }
				bool ready;
				try { ready = c.IsReady(phase); }
				catch (Exception e) { Debug.LogException(e); c.done = true; continue; }
				if (ready) c.Step();
			}
			Engine.coroutines.RemoveAll(c => c.done);
		}
	}
}
