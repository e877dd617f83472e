using Bellalin.Common.Models.Resources;
using Bellalin.Common.Models.Sounds;

namespace Bellalin.Common.Models.PuzzleMode.Cutscenes
{
    /// <summary>
    /// Holds no state; all of its content is in the object graph that Create builds.
    /// </summary>
    public class World10Cutscene1Definition : CutsceneDefinition
    {
        /// <summary>
        /// Builds new panel and caption objects on each call, so no two results share them.
        /// </summary>
        public override Cutscene Create()
        {
            // Builds the cutscene with its id, a music track, a true flag, the icon on the right
            // and six panels in order, World1011 to World1016. The panels hold two, four, three,
            // four, two and four captions, nineteen in all. Each caption has a speaker, a story
            // string id and a float value. Captions may also set clearBox or an effect by named
            // argument, and those that leave them out get the Caption constructor's defaults.
            return new Cutscene(
            CutsceneId.World10Cutscene1,
Music.HomecomingKingMap,
true,
CutsceneIconPosition.Right,
new Panel[]
    {
        new Panel(PanelId.World1011,
            new Caption(
                Speaker.QueenOfHearts,
                StringId.StoryWorld1011a,
                10.65617f),
            new Caption(
                Speaker.HomecomingKing,
                StringId.StoryWorld1011b,
                11.8675f)),
        new Panel(PanelId.World1012,
            new Caption(
                Speaker.QueenOfHearts,
                StringId.StoryWorld1012a,
                12.51975f,
                clearBox: true),
            new Caption(
                Speaker.QueenOfHearts,
                StringId.StoryWorld1012b,
                12.56634f,
                clearBox: true,
                effect: CaptionEffect.StepIn),
            new Caption(
                Speaker.QueenOfHearts,
                StringId.StoryWorld1012c,
                12.47317f,
                clearBox: true),
            new Caption(
                Speaker.HomecomingKing,
                StringId.StoryWorld1012d,
                12.37999f)),
        new Panel(PanelId.World1013,
            new Caption(
                Speaker.LichKing,
                StringId.StoryWorld1013a,
                5.950614f,
                effect: CaptionEffect.Flash),
            new Caption(
                Speaker.HomecomingKing,
                StringId.StoryWorld1013b,
                15.2f,
                effect: CaptionEffect.PushDown),
            new Caption(
                Speaker.LichKing,
                StringId.StoryWorld1013c,
                6.369919f,
                effect: CaptionEffect.Flash)),
        new Panel(PanelId.World1014,
            new Caption(
                Speaker.HomecomingKing,
                StringId.StoryWorld1014a,
                15.2f),
            new Caption(
                Speaker.SausageKing,
                StringId.StoryWorld1014b,
                9.724377f),
            new Caption(
                Speaker.HomecomingKing,
                StringId.StoryWorld1014c,
                15.2f),
            new Caption(
                Speaker.SausageKing,
                StringId.StoryWorld1014d,
                9.724377f,
                effect: CaptionEffect.PushDown)),
        new Panel(PanelId.World1015,
            new Caption(
                Speaker.HomecomingKing,
                StringId.StoryWorld1015a,
                15.2f,
                effect: CaptionEffect.ShakeAfter),
            new Caption(
                Speaker.HomecomingKing,
                StringId.StoryWorld1015b,
                15.2f,
                effect: CaptionEffect.PushDown)),
        new Panel(PanelId.World1016,
            new Caption(
                Speaker.QueenOfHearts,
                StringId.StoryWorld1016a,
                13.31178f),
            new Caption(
                Speaker.HomecomingKing,
                StringId.StoryWorld1016b,
                4.2f,
                clearBox: true),
            new Caption(
                Speaker.QueenOfHearts,
                StringId.StoryWorld1016c,
                13.35837f),
            new Caption(
                Speaker.HomecomingKing,
                StringId.StoryWorld1016d,
                4.2f,
                clearBox: true))
    });
        }
    }
}
