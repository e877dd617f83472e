/*
 * Maps a cutscene Speaker to the asset path of the image shown for that speaker, and returns the
 * image's bare name through an out parameter. In every case the name is the last segment of the
 * returned path, and all paths sit under Avatars/DancingAvatars. Several speakers share an image;
 * for example Nathan, NathanPortrait and Gertrude all map to the goblin portrait. A speaker with
 * no case gets an empty string for both the path and the name, which callers must check before
 * loading anything.
 */
using Bellalin.Common.Models.PuzzleMode.Cutscenes;

namespace Bellalin.Unity.Assets.PuzzleMode 
{
    /// <summary>
    /// Holds no state; the lookup is a fixed table written as a switch.
    /// </summary>
    public static class CaptionSpeakerToImageHelper 
    {
        /// <summary>
        /// The out name is assigned on every path, including the fallback, so callers can read it
        /// even when the returned path is empty.
        /// </summary>
        public static string GetResourceFor(Speaker speaker, out string name)
        {
            switch (speaker) 
            {
                // Plain and Portrait variants of a speaker can point at the same image, as Nile
                // and NilePortrait do here.
                case Speaker.Nile:
                    name = "portrait_nile_head_win";
                    return "Avatars/DancingAvatars/portrait_nile_head_win";
                case Speaker.NilePortrait:
                    name = "portrait_nile_head_win";
                    return "Avatars/DancingAvatars/portrait_nile_head_win";
                case Speaker.Nathan:
                    name = "portrait_goblin_head_win";
                    return "Avatars/DancingAvatars/portrait_goblin_head_win";
                case Speaker.NathanPortrait:
                    name = "portrait_goblin_head_win";
                    return "Avatars/DancingAvatars/portrait_goblin_head_win";
                case Speaker.NileDialog:
                    name = "dialog_nile_block";
                    return "Avatars/DancingAvatars/dialog_nile_block";
                case Speaker.NathanDialog:
                    name = "dialog_goblin_block";
                    return "Avatars/DancingAvatars/dialog_goblin_block";
                // CloudySea and CloudyDialog both use the full head image, while CloudySeaPortrait
                // uses the win image instead.
                case Speaker.CloudySea:
                    name = "portrait_sea_head_full";
                    return "Avatars/DancingAvatars/portrait_sea_head_full";
                case Speaker.CloudyDialog:
                    name = "portrait_sea_head_full";
                    return "Avatars/DancingAvatars/portrait_sea_head_full";
                case Speaker.CloudySeaPortrait:
                    name = "portrait_sea_head_win";
                    return "Avatars/DancingAvatars/portrait_sea_head_win";
                case Speaker.Clam:
                    name = "dialog_clam";
                    return "Avatars/DancingAvatars/dialog_clam";
                case Speaker.SausageSalutations:
                    name = "portrait_sausage_base";
                    return "Avatars/DancingAvatars/portrait_sausage_base";
                case Speaker.ElevatorGrumbling:
                    name = "dialog_elevator";
                    return "Avatars/DancingAvatars/dialog_elevator";
                case Speaker.BeeFevers:
                    name = "portrait_bee_head_win";
                    return "Avatars/DancingAvatars/portrait_bee_head_win";
                case Speaker.Gertrude:
                    name = "portrait_goblin_head_win";
                    return "Avatars/DancingAvatars/portrait_goblin_head_win";
                case Speaker.RubyLucky:
                    name = "portrait_jungle_head_win";
                    return "Avatars/DancingAvatars/portrait_jungle_head_win";
                case Speaker.IceKelly:
                    name = "portrait_snow_head_win";
                    return "Avatars/DancingAvatars/portrait_snow_head_win";
                case Speaker.ClaudeTheMean:
                    name = "portrait_lich_head_neutral";
                    return "Avatars/DancingAvatars/portrait_lich_head_neutral";
                // Some entries are combined images of two characters, such as this one and
                // SierraDancing or IceKellyAndSierra below.
                case Speaker.SausageAndLich:
                    name = "sausage_and_lich";
                    return "Avatars/DancingAvatars/sausage_and_lich";
                case Speaker.Dog1:
                    name = "dialog_dog_1";
                    return "Avatars/DancingAvatars/dialog_dog_1";
                case Speaker.Dog2:
                    name = "dialog_dog_2";
                    return "Avatars/DancingAvatars/dialog_dog_2";
                case Speaker.SierraSoulmate:
                    name = "portrait_hearts_head_win";
                    return "Avatars/DancingAvatars/portrait_hearts_head_win";
                case Speaker.SierraDancing:
                    name = "homecoming_and_dancing";
                    return "Avatars/DancingAvatars/homecoming_and_dancing";
                case Speaker.SierraSoulmatePortrait:
                    name = "portrait_homecoming_head_win";
                    return "Avatars/DancingAvatars/portrait_homecoming_head_win";
                case Speaker.SierraDancingPortrait:
                    name = "portrait_dancing_head_win";
                    return "Avatars/DancingAvatars/portrait_dancing_head_win";
                case Speaker.Elvis:
                    name = "portrait_elvis_head_win";
                    return "Avatars/DancingAvatars/portrait_elvis_head_win";
                case Speaker.ElvisFull:
                    name = "portrait_elvis_head_win";
                    return "Avatars/DancingAvatars/portrait_elvis_head_win";
                case Speaker.IceKellyAndSierra:
                    name = "snow_and_hearts";
                    return "Avatars/DancingAvatars/snow_and_hearts";
            }
            // The fallback is reached by any Speaker value without a case above; both the name and
            // the path come back empty.
            name = string.Empty;
            return string.Empty;
        }
    }
}
