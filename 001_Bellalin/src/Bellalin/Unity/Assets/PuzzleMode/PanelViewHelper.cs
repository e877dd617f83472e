/*
 * Builds resource paths for cutscene panel art in the form "folder/panel name". ToPath chooses the
 * folder from the cutscene id: four ids per world for worlds 1 to 11, and seven for world 12.
 * PanelIdToName asks the per-world helpers in turn for the panel's name and keeps the first
 * non-null answer. An unmatched cutscene id leaves the folder empty, so the path starts with "/",
 * while a panel id no helper knows throws ArgumentException.
 */
using System;
using Bellalin.Common.Models.PuzzleMode.Cutscenes;

namespace Bellalin.Unity.Assets.PuzzleMode
{
    public static class PanelViewHelper
    {
        /// <summary>
        /// The cutscene id chooses only the folder and the panel id alone decides the file name, so
        /// any panel can be combined with any cutscene; e.g. a World03 cutscene with a panel named
        /// X gives "SeaQueen/X".
        /// </summary>
        public static string ToPath(CutsceneId cutsceneId, PanelId panelId)
        {
            // Stays empty when no case below matches the cutscene id.
            string resource0 = string.Empty;

            switch (cutsceneId)
            {
                case CutsceneId.World01_PreLevel01:
                case CutsceneId.World01_PostLevel10:
                case CutsceneId.World01_TransAmazonStart:
                case CutsceneId.World01_TransAmazonPass:
                    resource0 = "QueenOfTheNile";
                    break;
                case CutsceneId.World02_PreLevel01:
                case CutsceneId.World02_PostLevel10:
                case CutsceneId.World02_TransAmazonStart:
                case CutsceneId.World02_TransAmazonPass:
                    resource0 = "GoblinKing";
                    break;
                case CutsceneId.World03_PreLevel01:
                case CutsceneId.World03_PostLevel10:
                case CutsceneId.World03_TransAmazonStart:
                case CutsceneId.World03_TransAmazonPass:
                    resource0 = "SeaQueen";
                    break;
                case CutsceneId.World04_PreLevel01:
                case CutsceneId.World04_PostLevel10:
                case CutsceneId.World04_TransAmazonStart:
                case CutsceneId.World04_TransAmazonPass:
                    resource0 = "SausageKing";
                    break;
                case CutsceneId.World05_PreLevel01:
                case CutsceneId.World05_PostLevel10:
                case CutsceneId.World05_TransAmazonStart:
                case CutsceneId.World05_TransAmazonPass:
                    resource0 = "QueenBee";
                    break;
                case CutsceneId.World06_PreLevel01:
                case CutsceneId.World06_PostLevel10:
                case CutsceneId.World06_TransAmazonStart:
                case CutsceneId.World06_TransAmazonPass:
                    resource0 = "JungleKing";
                    break;
                case CutsceneId.World07_PreLevel01:
                case CutsceneId.World07_PostLevel10:
                case CutsceneId.World07_TransAmazonStart:
                case CutsceneId.World07_TransAmazonPass:
                    resource0 = "SnowQueen";
                    break;
                case CutsceneId.World08_PreLevel01:
                case CutsceneId.World08_PostLevel10:
                case CutsceneId.World08_TransAmazonStart:
                case CutsceneId.World08_TransAmazonPass:
                    resource0 = "LichKing";
                    break;
                case CutsceneId.World09_PreLevel01:
                case CutsceneId.World09_PostLevel10:
                case CutsceneId.World09_TransAmazonStart:
                case CutsceneId.World09_TransAmazonPass:
                    resource0 = "QueenOfHearts";
                    break;
                case CutsceneId.World10_PreLevel01:
                case CutsceneId.World10_PostLevel10:
                case CutsceneId.World10_TransAmazonStart:
                case CutsceneId.World10_TransAmazonPass:
                    resource0 = "HomecomingKing";
                    break;
                case CutsceneId.World11_PreLevel01:
                case CutsceneId.World11_PostLevel10:
                case CutsceneId.World11_TransAmazonStart:
                case CutsceneId.World11_TransAmazonPass:
                    resource0 = "DancingQueen";
                    break;
                case CutsceneId.World12_PreLevel01:
                case CutsceneId.World12_PostLevel10:
                case CutsceneId.World12_ArchitectIntroduction:
                case CutsceneId.World12_YummiesKill:
                case CutsceneId.World12_FirstPower:
                case CutsceneId.World12_ArchitectFirstBossRating:
                case CutsceneId.World12_ArchitectSecondBossRating:
                    resource0 = "TheKing";
                    break;
            }

            // The format arguments are swapped: {1} is the folder and {0} the panel name.
            return string.Format("{1}/{0}", PanelIdToName(panelId), resource0);
        }

        /// <summary>
        /// Helpers are asked in world order and the first non-null name wins, so if two helpers
        /// know the same panel id, the earlier world's name is used.
        /// </summary>
        public static string PanelIdToName(PanelId panelId)
        {
            string resource0 = null;

            resource0 = World1PanelViewHelper.PanelIdToName(panelId);

            if (resource0 == null)
            {
                resource0 = World2PanelViewHelper.PanelIdToName(panelId);
            }
            if (resource0 == null)
            {
                resource0 = World2PanelViewHelper.PanelIdToName(panelId);
            }
            if (resource0 == null)
            {
                resource0 = World3PanelViewHelper.PanelIdToName(panelId);
            }
            if (resource0 == null)
            {
                resource0 = World4PanelViewHelper.PanelIdToName(panelId);
            }
            if (resource0 == null)
            {
                resource0 = World5PanelViewHelper.PanelIdToName(panelId);
            }
            if (resource0 == null)
            {
                resource0 = World6PanelViewHelper.PanelIdToName(panelId);
            }
            if (resource0 == null)
            {
                resource0 = World7PanelViewHelper.PanelIdToName(panelId);
            }
            if (resource0 == null)
            {
                resource0 = World8PanelViewHelper.PanelIdToName(panelId);
            }
            if (resource0 == null)
            {
                resource0 = World9PanelViewHelper.PanelIdToName(panelId);
            }
            if (resource0 == null)
            {
                resource0 = World10PanelViewHelper.PanelIdToName(panelId);
            }
            if (resource0 == null)
            {
                resource0 = World11PanelViewHelper.PanelIdToName(panelId);
            }
            if (resource0 == null)
            {
                resource0 = World12PanelViewHelper.PanelIdToName(panelId);
            }

            // Reached only when every helper returned null; the message includes the panel id to
            // identify it.
            if (resource0 == null)
            {
                throw new ArgumentException("Cannot convert panel id to resource name: " + panelId);
            }

            return resource0;
        }


    }
}
