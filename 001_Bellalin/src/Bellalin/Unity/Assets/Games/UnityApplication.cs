using Bellalin.Common.Models.Games;
using UnityEngine;

namespace Bellalin.Unity.Assets.Games
{
    /// <summary>
    /// The running Unity program.
    /// </summary>
    public class UnityApplication : IApplication
    {
        public void Quit()
        {
            Application.Quit();
        }
    }
}
