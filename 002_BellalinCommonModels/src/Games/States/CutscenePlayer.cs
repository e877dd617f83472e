namespace Bellalin.Common.Models.Games.States
{
    using System.Collections.Generic;
    using Bellalin.Common.Models.Input;
    using Bellalin.Common.Models.PlatformServices;
    using Bellalin.Common.Models.Players.Profiles;
    using Bellalin.Common.Models.PuzzleMode.Cutscenes;
    using Bellalin.Common.Models.Settings;
    using Bellalin.Common.Models.Sounds;
    using Bellalin.Common.Models.Stats;

    /// <summary>
    /// Plays a story cutscene panel by panel, caption by caption. Confirm shows the next caption
    /// once the view has finished writing the current one; back skips the rest. At the end the
    /// level's cutscene counts as seen and the game goes on as the request says.
    /// </summary>
    public sealed class CutscenePlayer : GameStateBase
    {
        private readonly IController hostController;
        private readonly IVersus versus;
        private readonly ISoundPlayer soundPlayer;
        private readonly IPlayerProfile profile;
        private readonly GameStateChangeRequest nextState;
        private int panelIndex;

        public CutscenePlayer(IController hostController, IVersus versus, ISoundPlayer soundPlayer, IPlayerProfile profile, Cutscene cutscene, GameStateChangeRequest nextState, ISettings settings)
            : base(GameStateType.CutscenePlayer)
        {
            this.hostController = hostController;
            this.versus = versus;
            this.soundPlayer = soundPlayer;
            this.profile = profile;
            this.Cutscene = cutscene;
            this.nextState = nextState;
            this.Settings = settings;
            this.PreloadNextPanel = true;
        }

        public Cutscene Cutscene { get; private set; }

        public ISettings Settings { get; private set; }

        public IStatTracker Stats
        {
            get { return this.profile.Stats; }
        }

        public PanelId CurrentPanelId
        {
            get { return this.Cutscene.Panels[this.panelIndex].Id; }
        }

        /// <summary>The panel after this one, null on the last.</summary>
        public PanelId? NextPanelId
        {
            get { return this.panelIndex + 1 < this.Cutscene.Panels.Length ? this.Cutscene.Panels[this.panelIndex + 1].Id : (PanelId?)null; }
        }

        public int CurrentCaptionIndex { get; private set; }

        public Caption CurrentCaption
        {
            get { return this.Cutscene.Panels[this.panelIndex].Captions[this.CurrentCaptionIndex]; }
        }

        /// <summary>Set by the views once the current caption is fully shown.</summary>
        public bool CanAdvance { get; set; }

        /// <summary>Set by the views when panel images may be unloaded.</summary>
        public bool ShouldUnload { get; set; }

        /// <summary>Whether the view loads the next panel's image ahead.</summary>
        public bool PreloadNextPanel { get; private set; }

        public PlatformType PlatformType
        {
            get { return this.hostController != null ? this.hostController.PlatformInputType : this.Settings.GameServiceSettings.PlatformType; }
        }

        public PlatformServicesType PlatformServiceType
        {
            get { return this.Settings.GameServiceSettings.PlatformServicesType; }
        }

        public override bool IsGui
        {
            get { return true; }
        }

        public override bool IsStory
        {
            get { return true; }
        }

        public override bool IsTouch
        {
            get { return this.PlatformType == PlatformType.Touch; }
        }

        public override Music? Music
        {
            get { return this.Cutscene.Music; }
        }

        public override void Enter(IGameState previousGameState)
        {
            base.Enter(previousGameState);
            this.panelIndex = 0;
            this.CurrentCaptionIndex = 0;
            this.CanAdvance = false;
        }

        /// <summary>
        /// Joins the cutscenes of a level into one, panels in order, to replay them together.
        /// </summary>
        public static Cutscene Merge(Cutscene[] cutscenes)
        {
            var panels = new List<Panel>();
            foreach (Cutscene cutscene in cutscenes)
            {
                panels.AddRange(cutscene.Panels);
            }

            Cutscene first = cutscenes[0];
            return new Cutscene(first.Id, first.Music, false, first.IconPosition, panels.ToArray());
        }

        /// <summary>The (first) speaker's voice as the caption starts.</summary>
        public void PlayCurrentSoundBeginning()
        {
            this.soundPlayer.Play(this.CurrentCaption.SoundBeginning);
        }

        /// <summary>The second speaker's voice as a caption of two speakers ends.</summary>
        public void PlayCurrentSoundEnd()
        {
            Speaker second = CutscenePlayerHelper.GetSecondSpeaker(this.CurrentCaption.Speaker);
            if (second != Speaker.Unknown)
            {
                this.soundPlayer.Play(CutscenePlayerHelper.SpeakerToSound(second));
            }
        }

        /// <summary>The speaker's text sound, played as each letter appears.</summary>
        public void PlayCharacterSound()
        {
            this.soundPlayer.Play(this.CurrentCaption.SoundBeginning);
        }

        public override bool OnInput(IController controller, ActionType inputType)
        {
            if (this.IsComplete)
            {
                return false;
            }

            if (inputType.Matches(ActionType.MenuUI1 | ActionType.CloseMenu | ActionType.SkipCutSceneIndex))
            {
                this.Finish();
                return true;
            }

            if (inputType.Matches(ActionType.PuzzleUI0 | ActionType.SelectOption))
            {
                if (this.CanAdvance)
                {
                    this.Advance();
                }

                return true;
            }

            return false;
        }

        private void Advance()
        {
            this.CanAdvance = false;
            if (this.CurrentCaptionIndex + 1 < this.Cutscene.Panels[this.panelIndex].Captions.Length)
            {
                this.CurrentCaptionIndex++;
            }
            else if (this.panelIndex + 1 < this.Cutscene.Panels.Length)
            {
                this.panelIndex++;
                this.CurrentCaptionIndex = 0;
            }
            else
            {
                this.Finish();
            }
        }

        private void Finish()
        {
            this.profile.GetCurrentLevelStatus().HasSeenCutscene = true;
            this.NavigateUsing(this.nextState, this.versus);
        }
    }
}
