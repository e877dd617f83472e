namespace Bellalin.Common.Models.PuzzleMode.Cutscenes
{
    /// <summary>
    /// One picture of a cutscene with the captions spoken over it
    /// </summary>
    public class Panel
    {
        public Panel(PanelId id, params Caption[] captions)
        {
            Id = id;
            Captions = captions;
        }

        public PanelId Id { get; private set; }

        public Caption[] Captions { get; private set; }
    }
}
