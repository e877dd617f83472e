/*
 * Chooses the sound played while a cutscene speaker's text scrolls, and names the second character
 * for speakers that stand for two characters at once. Both methods are plain switches over Speaker
 * with a fallback value for any speaker not listed.
 */
namespace Bellalin.Common.Models.PuzzleMode.Cutscenes {
    using Models.Sounds;

    public static class CutscenePlayerHelper {
        /// <summary>
        /// Starts from the generic TextScroll, which any unlisted speaker keeps, and overrides it
        /// only in the listed cases. Mystery, young and impersonation variants reuse the scroll
        /// sound of the character they are named after: MysterySeaQueen, SeaQueen and SeaQueenYoung
        /// all give SeaQueenTextScroll.
        /// </summary>
        public static Bellalin.Common.Models.Sounds.SoundEffect SpeakerToSound(Speaker speaker) {
            Bellalin.Common.Models.Sounds.SoundEffect scrollSound = Bellalin.Common.Models.Sounds.SoundEffect.TextScroll;
            switch (speaker) {
                case Speaker.MysteryQueenOfTheNile:
                    scrollSound = Bellalin.Common.Models.Sounds.SoundEffect.QueenOfTheNileTextScroll;
                    break;
                case Speaker.QueenOfTheNile:
                    scrollSound = Bellalin.Common.Models.Sounds.SoundEffect.QueenOfTheNileTextScroll;
                    break;
                case Speaker.MysteryGoblinKing:
                    scrollSound = Bellalin.Common.Models.Sounds.SoundEffect.GoblinKingTextScroll;
                    break;
                case Speaker.GoblinKing:
                    scrollSound = Bellalin.Common.Models.Sounds.SoundEffect.GoblinKingTextScroll;
                    break;
                case Speaker.QueenOfTheNileImpersonation:
                    scrollSound = Bellalin.Common.Models.Sounds.SoundEffect.QueenOfTheNileTextScroll;
                    break;
                case Speaker.GoblinKingImpersonation:
                    scrollSound = Bellalin.Common.Models.Sounds.SoundEffect.GoblinKingTextScroll;
                    break;
                case Speaker.MysterySeaQueen:
                    scrollSound = Bellalin.Common.Models.Sounds.SoundEffect.SeaQueenTextScroll;
                    break;
                case Speaker.SeaQueen:
                    scrollSound = Bellalin.Common.Models.Sounds.SoundEffect.SeaQueenTextScroll;
                    break;
                case Speaker.SeaQueenYoung:
                    scrollSound = Bellalin.Common.Models.Sounds.SoundEffect.SeaQueenTextScroll;
                    break;
                // Clam, Elevator, Dog and Dog2 are listed explicitly but still get the generic
                // TextScroll.
                case Speaker.Clam:
                    scrollSound = Bellalin.Common.Models.Sounds.SoundEffect.TextScroll;
                    break;
                case Speaker.SausageKing:
                    scrollSound = Bellalin.Common.Models.Sounds.SoundEffect.SausageKingTextScroll;
                    break;
                case Speaker.Elevator:
                    scrollSound = Bellalin.Common.Models.Sounds.SoundEffect.TextScroll;
                    break;
                case Speaker.QueenBee:
                    scrollSound = Bellalin.Common.Models.Sounds.SoundEffect.QueenBeeTextScroll;
                    break;
                // A speaker that combines two characters gets the first-named character's Speech
                // effect instead of a TextScroll effect, and GetSecondSpeaker supplies the other
                // character.
                case Speaker.GoblinKingAndSeaQueen:
                    scrollSound = Bellalin.Common.Models.Sounds.SoundEffect.GoblinKingSpeech;
                    break;
                case Speaker.JungleKing:
                    scrollSound = Bellalin.Common.Models.Sounds.SoundEffect.JungleKingTextScroll;
                    break;
                case Speaker.SnowQueen:
                    scrollSound = Bellalin.Common.Models.Sounds.SoundEffect.SnowQueenTextScroll;
                    break;
                case Speaker.LichKing:
                    scrollSound = Bellalin.Common.Models.Sounds.SoundEffect.LichKingTextScroll;
                    break;
                case Speaker.SausageKingAndLichKing:
                    scrollSound = Bellalin.Common.Models.Sounds.SoundEffect.SausageKingSpeech;
                    break;
                case Speaker.Dog:
                    scrollSound = Bellalin.Common.Models.Sounds.SoundEffect.TextScroll;
                    break;
                case Speaker.Dog2:
                    scrollSound = Sounds.SoundEffect.TextScroll;
                    break;
                case Speaker.QueenOfHearts:
                    scrollSound = Sounds.SoundEffect.QueenOfHeartsTextScroll;
                    break;
                // This mystery pair maps to the plain HomecomingKingSpeech, and GetSecondSpeaker
                // returns the non-mystery DancingQueen for it.
                case Speaker.MysteryHomecomingKingAndMysteryDancingQueen:
                    scrollSound = Sounds.SoundEffect.HomecomingKingSpeech;
                    break;
                case Speaker.HomecomingKing:
                    scrollSound = Sounds.SoundEffect.HomecomingKingTextScroll;
                    break;
                case Speaker.DancingQueen:
                    scrollSound = Sounds.SoundEffect.DancingQueenTextScroll;
                    break;
                // MysteryTheKing shares TheKingTextScroll with TheKing.
                case Speaker.MysteryTheKing:
                    scrollSound = Sounds.SoundEffect.TheKingTextScroll;
                    break;
                case Speaker.TheKing:
                    scrollSound = Sounds.SoundEffect.TheKingTextScroll;
                    break;
                case Speaker.SnowQueenAndQueenOfHearts:
                    scrollSound = Sounds.SoundEffect.SnowQueenSpeech;
                    break;
            }
            return scrollSound;
        }

        /// <summary>
        /// Returns the second-named character for each of the four combined speakers, so
        /// SausageKingAndLichKing gives LichKing. Any other speaker gives Unknown, which marks a
        /// speaker with no second character.
        /// </summary>
        public static Speaker GetSecondSpeaker(Speaker speaker) {
            Speaker secondSpeaker = Speaker.Unknown;
            switch (speaker) {
                case Speaker.GoblinKingAndSeaQueen:
                    secondSpeaker = Speaker.SeaQueen;
                    break;
                case Speaker.SausageKingAndLichKing:
                    secondSpeaker = Speaker.LichKing;
                    break;
                case Speaker.MysteryHomecomingKingAndMysteryDancingQueen:
                    secondSpeaker = Speaker.DancingQueen;
                    break;
                case Speaker.SnowQueenAndQueenOfHearts:
                    secondSpeaker = Speaker.QueenOfHearts;
                    break;
            }
            return secondSpeaker;
        }
    }
}
