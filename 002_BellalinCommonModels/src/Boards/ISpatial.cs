namespace Bellalin.Common.Models.Boards
{
    /// <summary>
    /// Something drawn on a board at a position with a rotation
    /// </summary>
    public interface ISpatial
    {
        float X { get; set; }

        float Y { get; set; }

        float Z { get; set; }

        float YOffset { get; set; }

        float ZOffset { get; set; }

        float XRotation { get; set; }

        float YRotation { get; set; }

        float ZRotation { get; set; }

        float Opacity { get; set; }
    }
}
