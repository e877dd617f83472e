/*
 * Describes an arrow fixed at a grid spot that points one of four ways and marks whether it leads
 * to the next world. The constructor stores the column and row both separately and as a Vector2,
 * and nothing outside the class can change them afterwards. Rotation turns the orientation into
 * degrees on each read.
 */
#region

using System;
using Bellalin.Common.Models.Utilities;

#endregion

namespace Bellalin.Common.Models.PuzzleMode {
    public class WorldTransitionArrow
    {
        #region Constructor

        public WorldTransitionArrow(
            float column,
            float row,
            Direction orientation,
            bool leadsToNextWorld)
        {
            Column = column;
            Row = row;
            Orientation = orientation;
            LeadsToNextWorld = leadsToNextWorld;
            Position = new Vector2(column, row);
        }

        #endregion

        #region Public enums

        public enum Direction
        {
            Up = 0,
            Right = 1,
            Down = 2,
            Left = 3
        }

        #endregion

        #region Public Constants

        public const float TileOffset = 0.7f;

        #endregion

        #region Public Properties

        public float Column { get; private set; }
        public float Row { get; private set; }
        public Direction Orientation { get; private set; }
        public bool LeadsToNextWorld { get; private set; }
        public Vector2 Position { get; private set; }

        /// <summary>
        /// Degrees rise counterclockwise from Up: Up 0, Left 90, Down 180, Right 270. The enum's
        /// numeric values are not used as the angle, and an orientation cast from an integer
        /// outside 0 to 3 reaches the default branch and throws.
        /// </summary>
        public float Rotation {
            get {
                switch (Orientation) {
                    case Direction.Up:
                        return 0;
                    case Direction.Left:
                        return 90;
                    case Direction.Down:
                        return 180;
                    case Direction.Right:
                        return 270;
                    default:
                        throw new NotImplementedException(
                            "WorldTransitionArrow.Rotation does not implement " +
                            Orientation);
                }
            }
        }

        #endregion
    }
}
