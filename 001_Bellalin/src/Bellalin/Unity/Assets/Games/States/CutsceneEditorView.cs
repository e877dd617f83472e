/*
 * Exposes a settable Game reference on a Unity component and has no behavior.
 */
using Bellalin.Common.Models.Games;
using UnityEngine;

namespace Bellalin.Unity.Assets.Games.States
{
    public class CutsceneEditorView : MonoBehaviour
    {
        public Game Game { get; set; }
    }
}
