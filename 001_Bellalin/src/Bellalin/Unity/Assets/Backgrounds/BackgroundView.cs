/*
 * Each frame, Update checks the game's current background against the one last requested. On a
 * change it asks ResourceLoader for that background's sprite, using what GetResource returns or
 * else starting a LoadResource under the world's folder. It keeps the request in pendingSprite and
 * polls it until it is done, then hands the sprite to Show. ToSpriteName and ToFolderName build
 * names through ToTheme and ToKind, so a world's scene, puzzle and map backgrounds share one
 * folder.
 */
using Bellalin.Common.Models.Games;
using UnityEngine;
using UnityEngine.UI;

namespace Bellalin.Unity.Assets.Backgrounds
{
    /// <summary>
    /// The full-screen background image: it follows the game's current background, loading each
    /// one's sprite and showing it once loaded. Sprites are named after their world's theme, in
    /// their world's folder (e.g. "QueenOfTheNile/background_nile_front").
    /// </summary>
    public class BackgroundView : MonoBehaviour
    {
        private Game game;
        private BackgroundType shownBackground;
        /// <summary>
        /// The sprite request still loading, or null once handled; a newer background overwrites
        /// it, so a sprite still loading for an older background is never shown.
        /// </summary>
        private AsyncResource pendingSprite;
        /// <summary>
        /// False until the first request after Initialize; needed because shownBackground starts as
        /// the enum's default value, so without it a first background equal to that default would
        /// never be loaded.
        /// </summary>
        private bool hasBackground;

        public void Initialize(Game game)
        {
            this.game = game;
            // Clearing the flag makes the next Update request the current background even when it
            // matches the one shown before.
            this.hasBackground = false;
        }

        public void Update()
        {
            // Nothing happens until Initialize has given a game.
            if (this.game == null)
            {
                return;
            }

            BackgroundType background = this.game.CurrentBackground;
            if (!this.hasBackground || background != this.shownBackground)
            {
                // The background is recorded before its load starts, so a slow or failed load is
                // not requested again every frame.
                this.hasBackground = true;
                this.shownBackground = background;
                string spriteName = ToSpriteName(background);
                // When GetResource gives null, LoadResource is used with the folder and sprite
                // name joined, e.g. QueenOfTheNile gives "QueenOfTheNile/background_nile_front".
                this.pendingSprite = ResourceLoader.GetResource<Sprite>(spriteName)
                    ?? ResourceLoader.LoadResource<Sprite>(spriteName, string.Format("{0}/{1}", ToFolderName(background), spriteName), new BackgroundResourceScope(background), false);
            }

            // The sprite is taken only once the request reports IsDone; an asset that is null or
            // not a Sprite leaves the previous image in place, and the request is dropped either
            // way.
            if (this.pendingSprite != null && this.pendingSprite.IsDone)
            {
                var sprite = this.pendingSprite.Asset as Sprite;
                this.pendingSprite = null;
                if (sprite != null)
                {
                    this.Show(sprite);
                }
            }
        }

        /// <summary>
        /// The sprite of a background: a world's scene is "background_{theme}_front", its puzzle
        /// scene "background_{theme}_puzzle", its overworld map "background_{theme}_map"; a story
        /// world is "background_world_{n}" and any other background "background_{name}".
        /// </summary>
        public static string ToSpriteName(BackgroundType background)
        {
            // Worked: QueenOfTheNilePuzzle gives theme "nile" and kind "puzzle", so
            // "background_nile_puzzle"; DarkCloud gives theme "king" and kind "map", so
            // "background_king_map".
            string theme = ToTheme(background);
            if (theme == null)
            {
                // A background of no world uses its lower-cased enum name after the prefix.
                string name = background.ToString().ToLowerInvariant();
                return "background_" + name;
            }
            return string.Format("background_{0}_{1}", theme, ToKind(background));
        }

        /// <summary>
        /// The folder of a background's sprite and music: its world's folder, named after the
        /// world's king or queen (e.g. "QueenOfTheNile", as the story panels), or "Backgrounds"
        /// for backgrounds of no world.
        /// </summary>
        public static string ToFolderName(BackgroundType background)
        {
            // A null theme reaches the default case, since a switch on a null string matches none
            // of the string cases.
            switch (ToTheme(background))
            {
                case "nile":
                    return "QueenOfTheNile";
                case "goblin":
                    return "GoblinKing";
                case "sea":
                    return "SeaQueen";
                case "sausage":
                    return "SausageKing";
                case "bee":
                    return "QueenBee";
                case "jungle":
                    return "JungleKing";
                case "snow":
                    return "SnowQueen";
                case "lich":
                    return "LichKing";
                case "hearts":
                    return "QueenOfHearts";
                case "homecoming":
                    return "HomecomingKing";
                case "dancing":
                    return "DancingQueen";
                case "king":
                    return "TheKing";
                default:
                    return "Backgrounds";
            }
        }

        private void Show(Sprite sprite)
        {
            // An Image component takes precedence; only when there is none is a SpriteRenderer
            // used, added if missing, so both UI and world-space backgrounds are served.
            var image = this.GetComponent<Image>();
            if (image != null)
            {
                image.sprite = sprite;
                return;
            }
            var spriteRenderer = this.GetComponent<SpriteRenderer>();
            if (spriteRenderer == null)
            {
                spriteRenderer = this.gameObject.AddComponent<SpriteRenderer>();
            }
            spriteRenderer.sprite = sprite;
        }

        /// <summary>
        /// The world a background belongs to, or null.
        /// </summary>
        private static string ToTheme(BackgroundType background)
        {
            // Each world groups its scene, its puzzle and its map background; SausageKing has no
            // map background listed, and DarkCloud counts as the "king" world.
            switch (background)
            {
                case BackgroundType.QueenOfTheNile:
                case BackgroundType.QueenOfTheNilePuzzle:
                case BackgroundType.MM1:
                    return "nile";
                case BackgroundType.GoblinKing:
                case BackgroundType.GoblinKingPuzzle:
                case BackgroundType.MM2:
                    return "goblin";
                case BackgroundType.SeaQueen:
                case BackgroundType.SeaQueenPuzzle:
                case BackgroundType.MM3:
                    return "sea";
                case BackgroundType.SausageKing:
                case BackgroundType.SausageKingPuzzle:
                    return "sausage";
                case BackgroundType.QueenBee:
                case BackgroundType.QueenBeePuzzle:
                case BackgroundType.MM4:
                    return "bee";
                case BackgroundType.JungleKing:
                case BackgroundType.JungleKingPuzzle:
                case BackgroundType.MM5:
                    return "jungle";
                case BackgroundType.SnowQueen:
                case BackgroundType.SnowQueenPuzzle:
                case BackgroundType.MM6:
                    return "snow";
                case BackgroundType.LichKing:
                case BackgroundType.LichKingPuzzle:
                case BackgroundType.MM7:
                    return "lich";
                case BackgroundType.QueenOfHearts:
                case BackgroundType.QueenOfHeartsPuzzle:
                case BackgroundType.MM8:
                    return "hearts";
                case BackgroundType.HomecomingKing:
                case BackgroundType.HomecomingKingPuzzle:
                case BackgroundType.MM9:
                    return "homecoming";
                case BackgroundType.DancingQueen:
                case BackgroundType.DancingQueenPuzzle:
                case BackgroundType.MM10:
                    return "dancing";
                case BackgroundType.TheKing:
                case BackgroundType.TheKingPuzzle:
                case BackgroundType.DarkCloud:
                    return "king";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Only called for backgrounds that have a theme, so the default "front" covers each
        /// world's plain scene background.
        /// </summary>
        private static string ToKind(BackgroundType background)
        {
            switch (background)
            {
                case BackgroundType.QueenOfTheNilePuzzle:
                case BackgroundType.GoblinKingPuzzle:
                case BackgroundType.SeaQueenPuzzle:
                case BackgroundType.SausageKingPuzzle:
                case BackgroundType.QueenBeePuzzle:
                case BackgroundType.JungleKingPuzzle:
                case BackgroundType.SnowQueenPuzzle:
                case BackgroundType.LichKingPuzzle:
                case BackgroundType.QueenOfHeartsPuzzle:
                case BackgroundType.HomecomingKingPuzzle:
                case BackgroundType.DancingQueenPuzzle:
                case BackgroundType.TheKingPuzzle:
                    return "puzzle";
                case BackgroundType.MM1:
                case BackgroundType.MM2:
                case BackgroundType.MM3:
                case BackgroundType.MM4:
                case BackgroundType.MM5:
                case BackgroundType.MM6:
                case BackgroundType.MM7:
                case BackgroundType.MM8:
                case BackgroundType.MM9:
                case BackgroundType.MM10:
                case BackgroundType.DarkCloud:
                    return "map";
                default:
                    return "front";
            }
        }
    }
}
