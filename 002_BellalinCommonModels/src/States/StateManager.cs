using System.Collections.Generic;

namespace Bellalin.Common.Models.States
{
    /// <summary>
    /// Runs a queue of states one after another
    /// </summary>
    public class StateManager<T> where T : class, IState
    {
        /// <summary>
        /// States waiting to run, the current one first
        /// </summary>
        private readonly Queue<T> queue = new Queue<T>();

        /// <summary>
        /// True once the state at the head of the queue has been entered
        /// </summary>
        private bool hasEnteredCurrent;

        /// <summary>
        /// The state whose Enter or Update is running, and whether the queue was cleared meanwhile
        /// </summary>
        private T updating;
        private bool clearedWhileUpdating;

        /// <summary>
        /// Gets the running state, or null when the queue is empty
        /// </summary>
        public T Current
        {
            get { return queue.Count > 0 ? queue.Peek() : null; }
        }

        /// <summary>
        /// Gets the number of states queued, including the current one
        /// </summary>
        public int Count
        {
            get { return queue.Count; }
        }

        /// <summary>
        /// Gets the queued states in order, the current one first
        /// </summary>
        public IEnumerable<T> Queue
        {
            get { return queue; }
        }

        /// <summary>
        /// Adds a state to the end of the queue
        /// </summary>
        public void Enqueue(T state)
        {
            queue.Enqueue(state);
        }

        /// <summary>
        /// Drops every queued state
        /// </summary>
        public void Clear()
        {
            while (queue.Count > 0)
            {
                var state = queue.Dequeue();
                // A state that clears its own queue (a robot's shot that clears a segment) is
                // still running; it is flushed once its update returns.
                if (state == updating)
                {
                    clearedWhileUpdating = true;
                    continue;
                }

                if (!state.SkipFlush)
                    state.GCFlush();
            }

            hasEnteredCurrent = false;
        }

        /// <summary>
        /// Runs the current state and moves on to the next ones as they complete, while time is left
        /// </summary>
        public void Update(float elapsedTime)
        {
            while (queue.Count > 0)
            {
                var state = queue.Peek();
                updating = state;
                if (!hasEnteredCurrent)
                {
                    hasEnteredCurrent = true;
                    state.Enter();
                }

                if (!state.IsComplete && !clearedWhileUpdating)
                    state.Update(ref elapsedTime);

                updating = null;
                if (clearedWhileUpdating)
                {
                    clearedWhileUpdating = false;
                    if (!state.SkipFlush)
                        state.GCFlush();
                    break;
                }

                if (!state.IsComplete)
                    break;

                queue.Dequeue();
                hasEnteredCurrent = false;
                if (!state.SkipFlush)
                    state.GCFlush();

                if (elapsedTime <= 0f && queue.Count > 0)
                    break;
            }
        }
    }
}
