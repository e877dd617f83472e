// Stand-in for UnityEngine (Unity is not on this machine): a running coroutine, stepped by Engine.RunFrame.
using System;
using System.Collections;
using System.Collections.Generic;
namespace UnityEngine
{
	/// <summary>
	/// A running coroutine: a stack of enumerators stepped by the frame loop. Yields understood: null
	/// (next frame), WaitForSeconds, nested IEnumerator (run at once), any YieldInstruction
	/// (Coroutine, AsyncOperation, WWW, ...) from the next frame on, once its KeepWaiting is false;
	/// anything else waits a frame.
	/// </summary>
	public sealed class Coroutine : YieldInstruction
	{
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal readonly IEnumerator routine;
		internal readonly string methodName;
		internal bool finished;
		object waitingOn;
		int yieldFrame = -1;
		float resumeTime;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			this.routine = routine;
			this.methodName = methodName;
			this.stack.Push(routine);
		}

		public override bool KeepWaiting
		{
			get { return !this.finished; }
		}

		bool Ready()
		{
			if (this.waitingOn is WaitForSeconds)
			{
				return Time.frameCount > this.yieldFrame && Time.time >= this.resumeTime;
			}
			if (this.waitingOn is YieldInstruction instruction)
			{
				return Time.frameCount > this.yieldFrame && !instruction.KeepWaiting;
			}
			return Time.frameCount > this.yieldFrame;
		}

		/// <summary>Runs the coroutine up to its next wait, if what it waits on is over.</summary>
		internal void Step()
		{
			if (this.finished || !this.Ready())
			{
				return;
			}
			while (!this.finished)
			{
				IEnumerator top = this.stack.Peek();
				bool moved;
				Engine.scriptDepth++;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					this.finished = true;
					Engine.ReportException(e);
					return;
				}
				finally
				{
					Engine.scriptDepth--;
				}
				if (this.finished)
				{
					return;
				}
				if (!moved)
				{
					this.stack.Pop();
					if (this.stack.Count == 0)
					{
						this.finished = true;
					}
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator nested)
				{
					this.stack.Push(nested);
					continue;
				}
				this.waitingOn = current;
				this.yieldFrame = Time.frameCount;
				if (current is WaitForSeconds wait)
				{
					this.resumeTime = Time.time + wait.seconds;
					return;
				}
				return;
			}
		}
	}
}
