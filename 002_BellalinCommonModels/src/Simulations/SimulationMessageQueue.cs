using System.Collections.Generic;
using Bellalin.Common.Models.Boards;

namespace Bellalin.Common.Models.Simulations
{
    /// <summary>
    /// The messages shown over one simulation
    /// </summary>
    public class SimulationMessageQueue
    {
        private readonly IBoard board;

        /// <summary>
        /// Creates the queue for a board and listens to it for rows reaching the bottom
        /// </summary>
        public SimulationMessageQueue(int characterIndex, IBoard board)
        {
            this.board = board;
            CharacterIndex = characterIndex;
            Messages = new List<SimulationMessage>();
            board.RowAdded += OnRowAdded;
        }

        /// <summary>
        /// Gets the character of the simulation
        /// </summary>
        public int CharacterIndex { get; private set; }

        /// <summary>
        /// Gets the messages being shown, including those fading out
        /// </summary>
        public List<SimulationMessage> Messages { get; private set; }

        /// <summary>
        /// Gets whether the last row added reached the bottom of the board
        /// </summary>
        public bool IsLastRowOccupied { get; private set; }

        /// <summary>
        /// Shows a message
        /// </summary>
        public void Show(SimulationMessage message)
        {
            message.IsWide = board.NumberOfColumns > 5;
            Messages.Add(message);
        }

        /// <summary>
        /// Gets whether a message of the kind is shown and not finished
        /// </summary>
        public bool Contains(SimulationMessageType messageType)
        {
            for (int i = 0; i < Messages.Count; i++)
            {
                if (Messages[i].Name == messageType && !Messages[i].IsFinished)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Starts fading out every message of the kind
        /// </summary>
        public void MarkAsFinished(SimulationMessageType messageType)
        {
            for (int i = 0; i < Messages.Count; i++)
            {
                if (Messages[i].Name == messageType)
                    Messages[i].MarkAsFinished();
            }
        }

        /// <summary>
        /// Drops every message
        /// </summary>
        public void Reset()
        {
            Messages.Clear();
            IsLastRowOccupied = false;
        }

        /// <summary>
        /// Fades messages and drops those that have gone
        /// </summary>
        public void Update(float elapsedTime)
        {
            for (int i = Messages.Count - 1; i >= 0; i--)
            {
                Messages[i].Update(elapsedTime);
                if (Messages[i].IsGone)
                    Messages.RemoveAt(i);
            }
        }

        private void OnRowAdded(object sender, RowAddedEventArgs e)
        {
            IsLastRowOccupied = e.IsLastRowOccupied;
        }
    }
}
