namespace Bellalin.Unity.Assets.Input
{
    using UnityEngine;

    /// <summary>
    /// A point being touched or clicked, in world units.
    /// </summary>
    public struct TouchContact
    {
        public TouchContact(Vector2 position)
        {
            this.Position = position;
        }

        public Vector2 Position { get; private set; }
    }
}
