namespace Bellalin.Common.Models.Games
{
    /// <summary>
    /// The running program, as far as the game states need it.
    /// </summary>
    public interface IApplication
    {
        /// <summary>Ends the program.</summary>
        void Quit();
    }
}
