/*
 * Plays the game's sound effects, crowd cheers, looping music and looping ambience through
 * AudioSources that this component creates as children of its own object. A sound effect goes
 * through GetSoundFor to an inspector-assigned clip array, picks one clip at random, and plays it
 * on the first idle source in a fixed pool, with pan and volume applied. Music requests restart
 * the PlayMusicInternal coroutine, which can fill an empty MusicClips slot by loading a prefab
 * before it sets the clip on the music source. Every frame, Update recomputes the music volume
 * from the host profile, platform background music and Game.ShouldSpeedUpMusic, pauses or resumes
 * music and ambience to match, and eases the music pitch. Start must run before any Play method,
 * because the sources do not exist until then.
 */
using System;
using System.Collections;
using System.Linq;
using Bellalin.Common.Models;
using Bellalin.Common.Models.Games;
using Bellalin.Common.Models.Players.Profiles;
using Bellalin.Common.Models.Sounds;
using Bellalin.Common.Models.Utilities;
using Bellalin.Unity.Assets.Layout;
using UnityEngine;

namespace Bellalin.Unity.Assets.Sounds
{
	public class UnitySoundPlayer : MonoBehaviour, ISoundPlayer
	{
        /// <summary>
        /// Volumes use a 0 to 10 scale: Update caps the music value at 10, and every playback path
        /// divides by 10. Both defaults apply only while Host is null.
        /// </summary>
        private const int DefaultMusicVolume = 7;
        private const int DefaultSoundVolume = 7;

        /// <summary>
        /// Indexed by (int)Music and shared by music and ambience. A slot may be null in the
        /// inspector and is then filled at runtime by WaitForMusic, so the array's contents change
        /// while the game runs.
        /// </summary>
        public AudioClip[] MusicClips;

        /// <summary>
        /// Each effect array may hold several variations, and Play picks one at random each time. A
        /// null or empty array makes that effect play nothing, with no error.
        /// </summary>
        public AudioClip[] PlayerJoin;

        public AudioClip[] Confirm;

        public AudioClip[] PlayerLeave;

        public AudioClip[] ChangePlayerFailed;

        public AudioClip[] ChangePlayerNightmare;

        public AudioClip[] AvatarSelected;

        public AudioClip[] AvatarSelectionChanged;

        public AudioClip[] AvatarSelectionFailed;

        public AudioClip[] SelectLevel;

        public AudioClip[] CannotChangeLevel;

        /// <summary>
        /// GetSoundFor picks these color arrays by the numbered BlockDestroyed effects, and both
        /// BlockDestroyed1 and BlockDestroyed4 resolve to PurpleBlockDestroyed.
        /// </summary>
        public AudioClip[] BlueBlockDestroyed;

        public AudioClip[] YellowBlockDestroyed;

        public AudioClip[] GreenBlockDestroyed;

        public AudioClip[] PurpleBlockDestroyed;

        public AudioClip[] RedBlockDestroyed;

        public AudioClip[] WildcardBlockDestroyed;

        public AudioClip[] BoardPuzzleFailed;
		
        public AudioClip[] BoardFullFailed;

        public AudioClip[] BoardStart;

        public AudioClip[] BoardRestart;

        public AudioClip[] ChallengeCompleted;

        public AudioClip[] MatchPoint;

        public AudioClip[] CountdownGo;

        public AudioClip[] CountdownOne;

        public AudioClip[] CountdownTwo;

        public AudioClip[] CountdownThree;

        public AudioClip[] HintOne;

        public AudioClip[] HintThree;

        public AudioClip[] MarathonDividerPushed;

        public AudioClip[] MatchError;

        public AudioClip[] MatchErrorBlocked;

        public AudioClip[] MatchSuccess;

        public AudioClip[] MissileBlocked;

        public AudioClip[] ShotBlockerRemoved;

        /// <summary>
        /// Serves both SlideLeft and SlideRight; there is no separate right-slide array.
        /// </summary>
        public AudioClip[] SlideLeft;

        public AudioClip[] Victory;
		
        public AudioClip[] MultiplayerVictory;

        public AudioClip[] LastShotHit;

        public AudioClip[] LastShotFired;

        public AudioClip[] FinishPuzzle1;

        public AudioClip[] FinishPuzzle2;

        public AudioClip[] FinishPuzzle3;

        /// <summary>
        /// The per-character fire sounds, speech, moves, stingers and text-scroll arrays below each
        /// map one-to-one from character-specific SoundEffect values in GetSoundFor.
        /// </summary>
        public AudioClip[] GoblinFireWeapon;

        public AudioClip[] LichFireWeapon;

        public AudioClip[] JungleFireWeapon;

        public AudioClip[] SausageFireWeapon;

        public AudioClip[] QueenBeeFireWeapon;

        public AudioClip[] QueenOfTheNileFireWeapon;

        public AudioClip[] SeaQueenFireWeapon;

        public AudioClip[] SnowQueenFireWeapon;

        public AudioClip[] DancingQueenFireWeapon;

        public AudioClip[] HomecomingKingFireWeapon;

        public AudioClip[] QueenOfHeartsFireWeapon;

        public AudioClip[] TheKingFireWeapon;

        public AudioClip[] GrayBlobFireWeapon;
		
        public AudioClip[] AvatarIntro;

        public AudioClip[] AvatarIntroDumb;

        /// <summary>
        /// Used for both RecordScratchEnter and RecordScratchExit.
        /// </summary>
        public AudioClip[] RecordScratch;

        public AudioClip[] BusySignal;

        public AudioClip[] GoblinKingSpeech;

        public AudioClip[] QueenOfTheNileSpeech;

        public AudioClip[] PanelChanged;

        public AudioClip[] SeaQueenSpeech;

        public AudioClip[] LichKingSpeech;

        public AudioClip[] JungleKingSpeech;

        public AudioClip[] SausageKingSpeech;

        public AudioClip[] QueenBeeSpeech;

        public AudioClip[] SnowQueenSpeech;

        public AudioClip[] DancingQueenSpeech;

        public AudioClip[] HomecomingKingSpeech;

        public AudioClip[] QueenOfHeartsSpeech;

        public AudioClip[] GrayBlobSpeech;

        public AudioClip[] TheKingSpeech;

        public AudioClip[] TextScroll;

        public AudioClip[] CaptionAppear;

        public AudioClip[] CaptionDisappear;

        /// <summary>
        /// Also serves MenuDown, because Play rewrites MenuDown to MenuUp before the lookup.
        /// </summary>
        public AudioClip[] MenuUp;

        public AudioClip[] SelectOption;

        public AudioClip[] SelectStartGame;

        public AudioClip[] CancelOption;

        public AudioClip[] ChangePlayer;

        public AudioClip[] ChangePlayerDown;

        public AudioClip[] OverlayClose;

        public AudioClip[] OverlayOpen;
		
        public AudioClip[] LatticeMoved;

        public AudioClip[] GoblinKingMoves;

        public AudioClip[] NileQueenMoves;

        public AudioClip[] LichKingMoves;

        public AudioClip[] JungleKingMoves;
        
        public AudioClip[] SeaQueenMoves;
        
        public AudioClip[] SausageKingMoves;
        
        public AudioClip[] IceQueenMoves;

        public AudioClip[] QueenOfHeartsMoves;

        public AudioClip[] DancingQueenMoves;

        public AudioClip[] QueenBeeMoves;

        public AudioClip[] TheKingMoves;

        public AudioClip[] HomecomingKingMoves;

        public AudioClip[] GrayBlobMoves;

        public AudioClip[] RestartDueToMismatch;
		
        public AudioClip[] RestartDueToPlayer;

        public AudioClip[] StartLevel;

        public AudioClip[] SproutAppear;

        public AudioClip[] RowShifted;

        public AudioClip[] FloatingBlockerAppear;

        public AudioClip[] FloatingBlockerDisappear;

        public AudioClip[] BackToMap;

        public AudioClip[] StartGameStinger;

        public AudioClip[] StartRoundStinger;

        public AudioClip[] GoblinKingStinger;

        public AudioClip[] NileQueenStinger;

        public AudioClip[] LichKingStinger;

        public AudioClip[] JungleKingStinger;

        public AudioClip[] SeaQueenStinger;

        public AudioClip[] SausageKingStinger;
        
        public AudioClip[] IceQueenStinger;

        public AudioClip[] QueenOfHeartsStinger;

        public AudioClip[] DancingQueenStinger;

        public AudioClip[] QueenBeeStinger;

        public AudioClip[] TheKingStinger;

        public AudioClip[] HomecomingKingStinger;

        public AudioClip[] GrayBlobStinger;

        public AudioClip[] BackToMapStinger;

        public AudioClip[] FireDoubleShot;

        public AudioClip[] BoardDisappear;

        public AudioClip[] SegmentCleared;

        public AudioClip[] BonusSegmentAdded;

        public AudioClip[] HeroStatAwarded;

        public AudioClip[] MedalAwarded;

        public AudioClip[] ExperiencedAdded;

        public AudioClip[] LevelUp;

        public AudioClip[] ModifierReveal;

        public AudioClip[] HopInOverworld;

        public AudioClip[] PracticePuzzleUnlockedStart;

        public AudioClip[] PracticePuzzleUnlockedFinish;

        public AudioClip[] SkipTokenUnlocked;

        public AudioClip[] ModifierUnlocked;

        public AudioClip[] QueenOfTheNileTextScroll;

        public AudioClip[] GoblinKingTextScroll;

        public AudioClip[] SeaQueenTextScroll;

        public AudioClip[] LichKingTextScroll;

        public AudioClip[] JungleKingTextScroll;

        public AudioClip[] SausageKingTextScroll;

        public AudioClip[] QueenBeeTextScroll;

        public AudioClip[] SnowQueenTextScroll;

        public AudioClip[] DancingQueenTextScroll;

        public AudioClip[] HomecomingKingTextScroll;

        public AudioClip[] QueenOfHeartsTextScroll;

        public AudioClip[] TheKingTextScroll;

        public AudioClip[] ColumnFlipped;

        public AudioClip[] RestartRequired;

        public AudioClip[] BlocksStartFalling;

        public AudioClip[] BoardAlmostFull;
		
		public AudioClip[] BoardRumbled;

        public AudioClip[] SimulationBounce;

        /// <summary>
        /// A pool of 20 effect sources, created in Start. Play takes the first one that is not
        /// playing, so at most 20 clip-based effects can sound at once; further requests are
        /// dropped while all are busy.
        /// </summary>
        private AudioSource[] soundEffectPlayers;

        /// <summary>
        /// A single looping source for background music. Start also puts the low-pass filter that
        /// TogglePause toggles on its object.
        /// </summary>
        private AudioSource musicPlayer;

        /// <summary>
        /// A looping source for ambience beds. Its clips come from the same MusicClips table as the
        /// music.
        /// </summary>
        private AudioSource ambiencePlayer;

        /// <summary>
        /// The track last assigned to musicPlayer. PlayMusicInternal uses it to avoid restarting
        /// the same track. Update only starts or pauses playback on a volume change once this is
        /// non-null.
        /// </summary>
        private Music? currentMusic;

        /// <summary>
        /// Lets PlayAmbience skip a request for the bed that is already set. StopAmbience clears it
        /// so the same bed can be started again.
        /// </summary>
        private Music? currentAmbience;
		
        /// <summary>
        /// The last music volume applied (0 to 10). Update compares against it to detect a change,
        /// and PlayMusicInternal reads it to decide whether to start playback or only record the
        /// clip.
        /// </summary>
        private int musicVolume;

        /// <summary>
        /// A dedicated source for crowd cheers. PlayCheerAsync uses PlayOneShot on it, so cheers
        /// can overlap without using the effect pool.
        /// </summary>
        private AudioSource cheerSound;

        private bool isMusicSpedUp;

        /// <summary>
        /// Only sizes the pool array; its slots stay null until Start fills them. musicVolume
        /// starts at the default 7, so the first Update changes nothing if the host's music volume
        /// is also 7.
        /// </summary>
        public UnitySoundPlayer()
        {
            soundEffectPlayers = new AudioSource[20];
            musicVolume = DefaultMusicVolume;
        }
        
        /// <summary>
        /// The profile that supplies both volume settings. Null is allowed, and the defaults are
        /// used while it is unset.
        /// </summary>
        public IPlayerProfile Host { get; set; }

        /// <summary>
        /// Read live on every call, so a profile change applies to the next effect, cheer or
        /// ambience check. A value of 0 silences effects and cheers and pauses ambience.
        /// </summary>
        protected int SoundVolume
        {
            get => Host != null ? Host.SoundVolume : DefaultSoundVolume;
        }

        /// <summary>
        /// Unity calls this once before the first Update. Each source gets its own child
        /// GameObject, named by role and index, so sources play independently and are easy to find
        /// in the hierarchy.
        /// </summary>
        public void Start()
        {
            for (int i = 0; i < soundEffectPlayers.Length; i++)
            {
                GameObject c = new GameObject();
                c.transform.SetParent(transform, false);
                c.name = "AudioSource" + i;
                soundEffectPlayers[i] = CreateAudioSource(c);
            }

            GameObject musicObject = new GameObject();
            musicObject.transform.SetParent(transform, false);
            musicObject.name = "MusicAudioSource";
            musicPlayer = CreateAudioSource(musicObject);

            GameObject ambience = new GameObject();
            ambience.transform.SetParent(transform, false);
            ambience.name = "AmbienceAudioSource";
            ambiencePlayer = CreateAudioSource(ambience);
            // Looping is set here once; PlayAmbience only swaps clips and calls Play.
            ambiencePlayer.loop = true;

            // The filter must sit on the same object as musicPlayer, because TogglePause finds it
            // through musicPlayer.gameObject, so it goes on musicObject, not on this component's own
            // gameObject. The filter starts disabled, so music is unmuffled until a pause.
            AudioLowPassFilter _lowPassFilter = musicObject.AddComponent<AudioLowPassFilter>();
            _lowPassFilter.enabled = false;
            
            // Music also loops by default, and PlayMusicInternal never changes this.
            musicPlayer.loop = true;
            
            GameObject cheerGameObj = new GameObject();
            cheerGameObj.transform.SetParent(transform, false);
            cheerGameObj.name = "CheerAudioSource";
            // The cheer source keeps default settings, because PlayOneShot passes its volume per
            // call.
            cheerSound = CreateAudioSource(cheerGameObj);
        }
		
        /// <summary>
        /// The local musicVolume shadows the field. It holds this frame's target, and the field is
        /// only written when the target differs and musicPlayer exists.
        /// </summary>
        public void Update()
        {
            int musicVolume;

            // While the platform reports its own background music playing, the target drops to 0,
            // which pauses this component's music on the next change.
            if (PlatformServicesView.Instance.IsBackgroundMusicPlaying)
            {
                musicVolume = 0;
            }
            else
            {
                musicVolume = Host != null ? Host.MusicVolume : DefaultMusicVolume;
                // Example of the speed-up boost: a host volume of 6 becomes 8, and a volume of 9
                // becomes 11 and is capped to 10.
                if (Game.ShouldSpeedUpMusic)
                {
                    musicVolume = Math.Min(10, musicVolume + 2);
                }
            }

            // The musicPlayer null check skips the frames before Start. In those frames the field
            // keeps its old value, so the change is detected again later.
            if (this.musicVolume != musicVolume && musicPlayer != null)
            {
                this.musicVolume = musicVolume;

                // With no track yet, only the new volume is stored; PlayMusicInternal uses it when
                // the first track is requested.
                if (currentMusic != null)
                {
                    if (this.musicVolume > 0)
                    {
                        // Music is kept at half of the effects scale: 7 gives 0.35 and 10 gives
                        // 0.5. Either branch below leaves the music sounding at the new level,
                        // which also resumes a track that was held while the volume was 0.
                        musicPlayer.volume = 0.5f * ((float)this.musicVolume / 10f);
                        if (musicPlayer.isPlaying)
                        {
                            musicPlayer.UnPause();
                        }
                        else
                        {
                            musicPlayer.Play();
                        }
                    }
                    else
                    {
                        // A pause rather than a stop keeps the clip and its position, so raising
                        // the volume later resumes the same track.
                        musicPlayer.Pause();
                    }
                }
            }

            // Ambience follows the effects volume, not the music volume, and is held or resumed
            // each frame only when its state disagrees with the volume.
            if (ambiencePlayer != null)
            {
                if (SoundVolume == 0 && ambiencePlayer.isPlaying)
                {
                    ambiencePlayer.Pause();
                }
                else if (SoundVolume > 0 && !ambiencePlayer.isPlaying)
                {
                    ambiencePlayer.UnPause();
                }
            }

            // Pitch glides only while music is playing, so a paused track keeps its old pitch
            // until it resumes.
            if (musicPlayer != null && musicPlayer.isPlaying)
            {
                var targetPitch = Game.ShouldSpeedUpMusic ? 1.5f : 1f;
                if (musicPlayer.pitch != targetPitch)
                {
                    // Worked step at 60 fps: pitch 1.0 toward 1.5 gives a difference of 0.5, and
                    // 0.5 × 0.0167 × 2 ≈ 0.0167, so the pitch becomes about 1.017. Each step
                    // shrinks as the gap closes, until the gap is under 0.01 and the pitch snaps
                    // to the target.
                    var difference = targetPitch - musicPlayer.pitch;
                    
                    // if we're getting real close, just set it
                    musicPlayer.pitch = Math.Abs(difference) < 0.01f ? targetPitch : 
                        // change by 2, consistent pitch change
                        musicPlayer.pitch + difference * Time.deltaTime * 2f;
                }
            }
        }

        /// <summary>
        /// Unpositioned effects are centered.
        /// </summary>
        public bool Play(SoundEffect sound)
        {
            return Play(sound, SoundSource.Middle);
        }

        /// <summary>
        /// Returns true on every path, whether the sound played, was muted, had no clip or found no
        /// free source, so callers cannot use the result to tell whether anything was heard.
        /// </summary>
        public bool Play(SoundEffect sound, SoundSource source)
        {
            if (sound == SoundEffect.None)
            {
                return true;
            }
            
            // The two menu directions share one clip set.
            if (sound == SoundEffect.MenuDown)
            {
                sound = SoundEffect.MenuUp;
            }

            // Read once so the mute check and the applied volume use the same value.
            var soundVolume = SoundVolume;
            
            // Don't play sounds when sound volume is 0.
            if (soundVolume == 0)
            {
                return true;
            }

            // Cheers bypass the clip arrays and the pool entirely; they are loaded by name from
            // Resources and played on cheerSound.
            switch (sound)
            {
                case SoundEffect.CheerEarly: case SoundEffect.CheerMid: case SoundEffect.CheerLate1:
                case SoundEffect.CheerLate2: case SoundEffect.CheerLate3: case SoundEffect.CheerLate4:
                case SoundEffect.CheerLate5: case SoundEffect.CheerLate6: case SoundEffect.CheerLate7:
                case SoundEffect.CheerPanelFilled: case SoundEffect.CheerBoardcleared: case SoundEffect.CheerFinalUndo:
                    PlayCheer(sound);
                    return true;
            }
            
            var clips = GetSoundFor(sound);
            AudioClip clip = null;

            // Next(n) returns 0 to n−1, so with three clips each index 0, 1 or 2 is equally
            // likely.
            if (clips != null && clips.Length > 0)
            {
                clip = clips[RandomHelper.SharedRandom.Next(clips.Length)];
            }
            
            // Covers effects GetSoundFor does not map (it returns null), empty arrays, and null
            // elements inside an array.
            if (clip == null)
            {
                return true;
            }

            AudioSource availableSoundPlayer = null;

            // Scans in pool order and takes the first idle source. A busy source is never
            // interrupted, so a long clip holds its slot until it ends.
            foreach (AudioSource audioSource in soundEffectPlayers)
            {
                if (audioSource.isPlaying == false)
                {
                    availableSoundPlayer = audioSource;
                    break;
                }
            }

            if (availableSoundPlayer != null)
            {
                availableSoundPlayer.clip = clip;
                // For example, SoundSource.Left in landscape gives a pan of −0.25, and a sound
                // volume of 7 gives 0.7.
                availableSoundPlayer.panStereo = SourceToPan(source);
                availableSoundPlayer.volume = (float)soundVolume / 10f;
                availableSoundPlayer.Play();
                return true;
            }
            
            // All 20 sources are busy, so this effect is dropped.
            return true;
        }

        /// <summary>
        /// Runs as a coroutine because the cheer clip is loaded asynchronously on demand, and it
        /// plays only after loading finishes.
        /// </summary>
        private void PlayCheer(SoundEffect sound)
        {
            StartCoroutine(PlayCheerAsync(sound));
        }

        private IEnumerator PlayCheerAsync(SoundEffect sound)
        {
            // The resource path comes from the enum name plus a fixed variation index, so CheerMid
            // loads "Sounds/CrowdCheers/CheerMid0".
            var soundEffect = UnityEngine.Resources.LoadAsync<AudioClip>($"Sounds/CrowdCheers/{sound}0"); // 0 is the variation number

            yield return soundEffect;

            // Volume is read after the load completes, so a volume change during loading applies.
            // PlayOneShot lets several cheers overlap on the one source.
            cheerSound.PlayOneShot((AudioClip)soundEffect.asset, (float) SoundVolume / 10f);
        }

        /// <summary>
        /// Starting and stopping by string name lets StopCoroutine cancel an earlier
        /// PlayMusicInternal that is still loading, so only the latest music request finishes and
        /// sets the track.
        /// </summary>
        public void Play(Music music)
        {
            StopCoroutine("PlayMusicInternal");
            StartCoroutine("PlayMusicInternal", music);
        }

        /// <summary>
        /// Resolves a usable clip (loading it, or falling back to a sibling track), then either
        /// just records it when music is muted, skips it if it is already current, or starts it at
        /// the current music volume.
        /// </summary>
        private IEnumerator PlayMusicInternal(Music music)
        {
            var musicClip = MusicClips[(int) music];

            // An empty slot means the clip must be loaded, or replaced by the first variant of the
            // same character for the variants listed below.
            if (musicClip == null)
            {
                var shouldDownload = true;
                switch (music)
                {
                    // These Goblin King, Sausage King and Sea Queen variants are never downloaded;
                    // the else branch remaps them to that character's first track.
                    case Music.GoblinKing2:
                    case Music.SausageKing2:
                    case Music.GoblinKingSpedUp:
                    case Music.SausageKingSpedUp:
                    case Music.SeaQueen2:
                    case Music.SeaQueenSpedUp:
                        shouldDownload = false;
                        break;
                }


                if (shouldDownload)
                {
                    string clipName = ToClipName(music);
                    string clipPath = ToClipPath(music);

                    // For example, Music.LichKing2 requests "TS_ext_1_lich_king" at
                    // "LichKing/TS_ext_1_lich_king". The loaded asset is a GameObject whose
                    // AudioSource carries the clip.
                    var request = ResourceLoader.LoadResource<GameObject>(clipName, string.Format("{0}/{1}", clipPath, clipName), new ApplicationScope(), true);

                    // Yielding the nested coroutine suspends here until WaitForMusic has polled
                    // the request to completion and cached the clip into MusicClips.
                    yield return WaitForMusic(music, request);
                }
                else
                {
                    var musicOverride = music;

                    switch (music)
                    {
                        case Music.GoblinKing2:
                        case Music.GoblinKingSpedUp:
                            musicOverride = Music.GoblinKing1;
                            break;
                        case Music.SausageKing2:
                        case Music.SausageKingSpedUp:
                            musicOverride = Music.SausageKing1;
                            break;
                        case Music.SeaQueen2:
                        case Music.SeaQueenSpedUp:
                            musicOverride = Music.SeaQueen1;
                            break;
                    }
                    // The remapped value flows on into the comparisons and currentMusic. A request
                    // for GoblinKing2 while GoblinKing1 is current therefore hits the same-track
                    // check and does not restart.
                    music = musicOverride;
                }

                // Reads the slot again after the load or remap. It is still null if the load
                // produced no clip or the fallback slot is empty too.
                musicClip = MusicClips[(int) music];
            }

            // When muted, the clip and track are recorded without playing. Because currentMusic is
            // now set, Update calls Play on the music source once the volume rises above 0.
            if (musicVolume == 0)
            {
                musicClip = MusicClips[(int)music];
                musicPlayer.clip = musicClip;
                currentMusic = music;
                yield break;
            }
            else if (currentMusic != null && currentMusic.Value == music)
            {
                yield break;
            }
            else if (MusicClips.Length <= (int) music)
            {
                yield break;
            }

            // Replaces any playing track immediately, with no fade, at the half-scale music
            // volume.
            musicPlayer.clip = musicClip;
            musicPlayer.volume = 0.5f * ((float) musicVolume / 10f);
            musicPlayer.Play();
            currentMusic = music;
        }

        /// <summary>
        /// Clearing currentAmbience first lets a later PlayAmbience with the same value start again
        /// instead of being skipped.
        /// </summary>
        internal void StopAmbience()
        {
            currentAmbience = null;
            ambiencePlayer.Stop();
        }

        /// <summary>
        /// Unlike music, a request made while the sound volume is 0 is not stored, so raising the
        /// volume later does not start this bed. Update can only unpause a clip that was already
        /// set.
        /// </summary>
        internal void PlayAmbience(Music ambience)
        {
            if (this.SoundVolume == 0)
            {
                return;
            }

            // Ambience is turned off entirely for game services whose settings do not support it.
            if (!Bellalin.Common.Models.Games.Game.Settings.GameServiceSettings.SupportsAmbience)
            {
                return;
            }

            if (currentAmbience != null && currentAmbience == ambience)
            {
                return;
            }

            // Bounds-checked because ambience values index the shared MusicClips table. Missing
            // clips are not loaded here, so a null slot is assigned as is.
            var index = (int)ambience;
            if (index < 0 || index >= MusicClips.Length)
            {
                return;
            }
            
            var clip = MusicClips[index];

            currentAmbience = ambience;

            ambiencePlayer.clip = clip;
            ambiencePlayer.Play();
        }
		
        /// <summary>
        /// Pausing muffles the music through the low-pass filter rather than stopping it. This
        /// relies on Start having added the filter to the music source's own object.
        /// </summary>
        public void TogglePause(bool isPaused)
        {
            if (musicPlayer != null)
            {
                var lowPassFilter = musicPlayer.gameObject.GetComponent<AudioLowPassFilter>();
                lowPassFilter.enabled = isPaused;
            }
        }

        public void ChangeGameState(GameStateType newState, GameStateType oldState)
        {
            UnloadSoundGroup(oldState);
            LoadSoundGroup(newState);
        }

        public void LoadSoundGroup(GameStateType state)
        {
        }

        public void UnloadSoundGroup(GameStateType state)
        {
        }

        /// <summary>
        /// Adds a default AudioSource to the given object; each caller sets loop and other
        /// properties afterward.
        /// </summary>
        private static AudioSource CreateAudioSource(GameObject gameObjectToHostSource)
        {
            AudioSource audioSource = gameObjectToHostSource.AddComponent<AudioSource>();
            return audioSource;
        }

        private IEnumerator SwapMusic(Music targetMusic, AudioClip targetMusicClip)
        {
            var volume = 0.5f * ((float)musicVolume / 10f);

            // fade old music out
            if (currentMusic != null)
            {
                var step = 0f;
                while (step < 1f)
                {
                    musicPlayer.volume = volume * (1f - step);
                    yield return null;

                    step += Time.deltaTime;
                }
            }

            // swap music
            musicPlayer.clip = targetMusicClip;
            musicPlayer.Play();
            currentMusic = targetMusic;

            // fade new music in
            {
                var step = 0f;
                while (step < 1f)
                {
                    musicPlayer.volume = volume * step;
                    yield return null;

                    step += Time.deltaTime;
                }
            }

            musicPlayer.volume = volume;
        }

        /// <summary>
        /// In portrait mode every source is centered. In landscape, the far positions pan to ±0.5
        /// and the near ones to ±0.25, so no effect reaches a fully one-sided ±1.
        /// </summary>
        private float SourceToPan(SoundSource source)
        {
            if (LayoutManager.Instance.IsInPortraitMode())
            {
                return 0;
            }

            switch (source)
            {
                case SoundSource.Middle:
                    return 0f;

                case SoundSource.FarLeft:
                    return -0.5f;

                case SoundSource.Left:
                    return -0.25f;

                case SoundSource.Right:
                    return 0.25f;

                case SoundSource.FarRight:
                    return 0.5f;

                default:
                    // An unrecognized SoundSource throws here, and the exception propagates out of
                    // Play.
                    throw new ArgumentOutOfRangeException("source");
            }
        }

        /// <summary>
        /// Maps each SoundEffect to its clip array. Several effects can share one array, and
        /// unmapped effects, including every cheer, fall to default and return null, which Play
        /// treats as nothing to play.
        /// </summary>
        private AudioClip[] GetSoundFor(SoundEffect sound)
        {
            switch (sound)
            {
                // The numbered block effects select color arrays, and 1 and 4 both select purple.
                case SoundEffect.BlockDestroyed1:
                    return PurpleBlockDestroyed;

                case SoundEffect.BlockDestroyed2:
                    return BlueBlockDestroyed;

                case SoundEffect.BlockDestroyed6:
                    return YellowBlockDestroyed;

                case SoundEffect.BlockDestroyed7:
                    return WildcardBlockDestroyed;

                case SoundEffect.BlockDestroyed4:
                    return PurpleBlockDestroyed;

                case SoundEffect.BlockDestroyed3:
                    return GreenBlockDestroyed;

                case SoundEffect.BlockDestroyed5:
                    return RedBlockDestroyed;

                case SoundEffect.BegineBoard:
                    return BoardStart;

                case SoundEffect.RestartLevel:
                    return BoardRestart;

                case SoundEffect.FailLevel:
                    return BoardPuzzleFailed;

                case SoundEffect.GoblinFireWeapon:
                    return GoblinFireWeapon;

                case SoundEffect.GrayBlobFireWeapon:
                    return GrayBlobFireWeapon;

                case SoundEffect.LichFireWeapon:
                    return LichFireWeapon;

                case SoundEffect.JungleFireWeapon:
                    return JungleFireWeapon;

                case SoundEffect.SausageFireWeapon:
                    return SausageFireWeapon;

                case SoundEffect.QueenBeeFireWeapon:
                    return QueenBeeFireWeapon;

                case SoundEffect.QueenOfTheNileFireWeapon:
                    return QueenOfTheNileFireWeapon;

                case SoundEffect.SeaQueenFireWeapon:
                    return SeaQueenFireWeapon;

                case SoundEffect.SnowQueenFireWeapon:
                    return SnowQueenFireWeapon;

                case SoundEffect.DancingQueenFireWeapon:
                    return DancingQueenFireWeapon;

                case SoundEffect.HomecomingKingFireWeapon:
                    return HomecomingKingFireWeapon;

                case SoundEffect.QueenOfHeartsFireWeapon:
                    return QueenOfHeartsFireWeapon;

                case SoundEffect.TheKingFireWeapon:
                    return TheKingFireWeapon;

                case SoundEffect.MatchError:
                    return MatchError;

                case SoundEffect.MatchErrorBlocked:
                    return MatchErrorBlocked;

                case SoundEffect.MatchSuccess:
                    return MatchSuccess;

                case SoundEffect.WinRound:
                    return Victory;
				
                case SoundEffect.MultiplayerVictory:
                    return MultiplayerVictory;
				
                case SoundEffect.CountdownOne:
                    return CountdownOne;

                case SoundEffect.CountdownTwo:
                    return CountdownTwo;

                case SoundEffect.CountdownThree:
                    return CountdownThree;

                case SoundEffect.CountdownGo:
                    return CountdownGo;

                case SoundEffect.MatchPoint:
                    return MatchPoint;

                case SoundEffect.CaptionAppear:
                    return CaptionAppear;

                case SoundEffect.CaptionDisappear:
                    return CaptionDisappear;

                case SoundEffect.MenuUp:
                    return MenuUp;

                case SoundEffect.SelectOption:
                    return SelectOption;

                case SoundEffect.SelectStartGame:
                    return SelectStartGame;

                case SoundEffect.CancelOption:
                    return CancelOption;

                case SoundEffect.SelectMap:
                    return SelectLevel;

                case SoundEffect.MapLocked:
                    return CannotChangeLevel;

                case SoundEffect.Confirm:
                    return Confirm;

                case SoundEffect.AvatarChange:
                    return ChangePlayer;

                case SoundEffect.AvatarChangeAt2Down:
                    return ChangePlayerDown;

                case SoundEffect.AvatarChangeNightmare:
                    return ChangePlayerNightmare;

                case SoundEffect.AvatarChangeFailed:
                    return ChangePlayerFailed;

                case SoundEffect.AvatarJoin:
                    return PlayerJoin;

                case SoundEffect.AvatarLeave:
                    return PlayerLeave;

                case SoundEffect.MissileBlocked:
                    return MissileBlocked;

                case SoundEffect.BlockerRemoved:
                    return ShotBlockerRemoved;

                case SoundEffect.MarathonDividerPushed:
                    return MarathonDividerPushed;

                case SoundEffect.ChallengeComplete:
                    return ChallengeCompleted;

                // Both slide directions share one clip set.
                case SoundEffect.SlideLeft:
                case SoundEffect.SlideRight:
                    return SlideLeft;

                case SoundEffect.AvatarSelected:
                    return AvatarSelected;

                case SoundEffect.AvatarSelectionChanged:
                    return AvatarSelectionChanged;

                case SoundEffect.AvatarSelectionFailed:
                    return AvatarSelectionFailed;

                case SoundEffect.Busy:
                    return BusySignal;

                // Entering and leaving use the same scratch clips.
                case SoundEffect.RecordScratchEnter: case SoundEffect.RecordScratchExit:
                    return RecordScratch;

                case SoundEffect.SelectGoblin:
                    return AvatarIntro;

                case SoundEffect.SelectDumb:
                    return AvatarIntroDumb;

                case SoundEffect.SeaQueenTauntEnter:
                    return SeaQueenSpeech;

                case SoundEffect.QueenBeeTauntEnter:
                    return QueenBeeSpeech;

                case SoundEffect.IceQueenTauntEnter:
                    return SnowQueenSpeech;

                case SoundEffect.HeartsTauntEnter:
                    return QueenOfHeartsSpeech;

                case SoundEffect.DancingQueenTauntEnter:
                    return DancingQueenSpeech;

                // The Nile Queen and Goblin King each share one speech set between their enter and
                // exit taunts; the other characters map only an enter taunt.
                case SoundEffect.NileQueenTauntExit:
                case SoundEffect.NileQueenTauntEnter:
                    return QueenOfTheNileSpeech;

                case SoundEffect.LichKingTauntEnter:
                    return LichKingSpeech;

                case SoundEffect.JungleKingTauntEnter:
                    return JungleKingSpeech;

                case SoundEffect.SausageKingTauntEnter:
                    return SausageKingSpeech;

                case SoundEffect.HomecomingKingTauntEnter:
                    return HomecomingKingSpeech;

                case SoundEffect.TheKingTauntEnter:
                    return TheKingSpeech;

                case SoundEffect.GoblinKingTauntExit:
                case SoundEffect.GoblinKingTauntEnter:
                    return GoblinKingSpeech;

                case SoundEffect.GrayBlobTauntEnter:
                    return GrayBlobSpeech;

                case SoundEffect.SelectMapPanel:
                    return PanelChanged;

                case SoundEffect.SwitchPanelOpen:
                    return OverlayOpen;

                case SoundEffect.SwitchPanelClose:
                    return OverlayClose;

                case SoundEffect.FinalClueHint:
                    return HintOne;

                case SoundEffect.NoClueHint:
                    return HintThree;

                case SoundEffect.TextScroll:
                    return TextScroll;

                case SoundEffect.LastShotHit:
                    return LastShotHit;

                case SoundEffect.LastShotFired:
                    return LastShotFired;

                case SoundEffect.FinalPuzzlePt1:
                    return FinishPuzzle1;

                case SoundEffect.FinalPuzzlePt2:
                    return FinishPuzzle2;

                case SoundEffect.FinalPuzzlePt3:
                    return FinishPuzzle3;

                case SoundEffect.LatticeShifted:
                    return LatticeMoved;

                case SoundEffect.GoblinKingMove:
                    return GoblinKingMoves;

                case SoundEffect.NileQueenMove:
                    return NileQueenMoves;

                case SoundEffect.LichKingMove:
                    return LichKingMoves;

                case SoundEffect.JungleKingMove:
                    return JungleKingMoves;

                case SoundEffect.SeaQueenMove:
                    return SeaQueenMoves;

                case SoundEffect.SausageKingMove:
                    return SausageKingMoves;

                case SoundEffect.IceQueenMove:
                    return IceQueenMoves;

                case SoundEffect.HeartsMove:
                    return QueenOfHeartsMoves;

                case SoundEffect.DancingQueenMove:
                    return DancingQueenMoves;

                case SoundEffect.QueenBeeMove:
                    return QueenBeeMoves;

                case SoundEffect.TheKingMove:
                    return TheKingMoves;

                case SoundEffect.HomecomingKingMove:
                    return HomecomingKingMoves;

                case SoundEffect.GrayBlobMove:
                    return GrayBlobMoves;

                case SoundEffect.MistakeResetNotice:
                    return RestartDueToMismatch;

                case SoundEffect.RestartLevelPromptAgree:
                    return RestartDueToPlayer;

                case SoundEffect.StartLevel:
                    return StartLevel;

                case SoundEffect.SproutAppear:
                    return SproutAppear;

                case SoundEffect.RowShifted:
                    return RowShifted;

                case SoundEffect.FloatingBlockerAppear:
                    return FloatingBlockerAppear;

                case SoundEffect.FloatingBlockerDisappear:
                    return FloatingBlockerDisappear;

                case SoundEffect.PostLevelArrow:
                    return BackToMap;

                case SoundEffect.GameStart:
                    return StartGameStinger;

                case SoundEffect.EnteringRound:
                    return StartRoundStinger;

                case SoundEffect.GoblinKingReward:
                    return GoblinKingStinger;

                case SoundEffect.NileQueenReward:
                    return NileQueenStinger;

                case SoundEffect.LichKingReward:
                    return LichKingStinger;

                case SoundEffect.JungleKingReward:
                    return JungleKingStinger;

                case SoundEffect.SeaQueenReward:
                    return SeaQueenStinger;

                case SoundEffect.SausageKingReward:
                    return SausageKingStinger;

                case SoundEffect.IceQueenReward:
                    return IceQueenStinger;

                case SoundEffect.HeartsReward:
                    return QueenOfHeartsStinger;

                case SoundEffect.DancingQueenReward:
                    return DancingQueenStinger;

                case SoundEffect.QueenBeeReward:
                    return QueenBeeStinger;

                case SoundEffect.TheKingReward:
                    return TheKingStinger;

                case SoundEffect.HomecomingKingReward:
                    return HomecomingKingStinger;

                case SoundEffect.GrayBlobReward:
                    return GrayBlobStinger;

                case SoundEffect.MapStinger:
                    return BackToMapStinger;

                case SoundEffect.DoubleShotFinish:
                    return FireDoubleShot;

                case SoundEffect.BoardClear:
                    return BoardDisappear;

                case SoundEffect.FailMatch:
                    return BoardFullFailed;

                case SoundEffect.SegmentCleared:
                    return SegmentCleared;

                case SoundEffect.BonusSegmentAppears:
                    return BonusSegmentAdded;

                case SoundEffect.HeroStatAwarded:
                    return HeroStatAwarded;

                case SoundEffect.ModifierChosen:
                    return MedalAwarded;

                case SoundEffect.ExpAwarded:
                    return ExperiencedAdded;

                case SoundEffect.LevelUp:
                    return LevelUp;

                case SoundEffect.ModifierReveal:
                    return ModifierReveal;

                case SoundEffect.PieceHop:
                    return HopInOverworld;

                case SoundEffect.PracticePuzzlesUnlockedLevelStart:
                    return PracticePuzzleUnlockedStart;

                case SoundEffect.PracticePuzzlesUnlockedLevelFinished:
                    return PracticePuzzleUnlockedFinish;

                case SoundEffect.SkipTokensUnlocked:
                    return SkipTokenUnlocked;

                case SoundEffect.IceQueenModifierUnlocked:
                    return ModifierUnlocked;

                case SoundEffect.TextScrollNile:
                    return QueenOfTheNileTextScroll;

                case SoundEffect.TextScrollGoblin:
                    return GoblinKingTextScroll;

                case SoundEffect.TextScrollSeaQueen:
                    return SeaQueenTextScroll;

                case SoundEffect.TextScrollLichKing:
                    return LichKingTextScroll;

                case SoundEffect.TextScrollJungleKing:
                    return JungleKingTextScroll;

                case SoundEffect.TextScrollSausage:
                    return SausageKingTextScroll;

                case SoundEffect.TextScrollQueenBee:
                    return QueenBeeTextScroll;

                case SoundEffect.TextScrollIce:
                    return SnowQueenTextScroll;

                case SoundEffect.TextScrollDancingQueen:
                    return DancingQueenTextScroll;

                case SoundEffect.TextScrollHomecomingKing:
                    return HomecomingKingTextScroll;

                case SoundEffect.TextScrollHearts:
                    return QueenOfHeartsTextScroll;

                case SoundEffect.TextScrollTheKing:
                    return TheKingTextScroll;

                case SoundEffect.ColumnFlips:
                    return ColumnFlipped;

                case SoundEffect.RestartNoShots:
                    return RestartRequired;

                case SoundEffect.BlocksStartFalling:
                    return BlocksStartFalling;

                case SoundEffect.BoardAlmostFull:
                    return BoardAlmostFull;
				
				case SoundEffect.BoardRumbled:
					return BoardRumbled;

                case SoundEffect.ShakeImpact:
                    return SimulationBounce;

                // Returning null makes Play return without playing anything.
                default:
                    return null;
            }
        }

        private bool ShouldUnloadSounds(GameStateType state)
        {
            switch (state)
            {
                case GameStateType.LevelTransitionGoidng:
                case GameStateType.Map:
                case GameStateType.CustomLevelSelect:
                case GameStateType.HeroSelect: 
                case GameStateType.CharacterSelect:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Polls once per frame until the load request reports completion. It then takes the clip
        /// from the prefab's AudioSource and caches it in MusicClips, so later requests for this
        /// track skip loading. If the asset or its AudioSource is missing, the slot stays null.
        /// </summary>
        private IEnumerator WaitForMusic(Music music, AsyncResource request)
        {
            while (!request.IsDone)
            {
                yield return null;
            }

            var go = (GameObject)request.Asset;

            if (go != null)
            {
                var source = go.GetComponent<AudioSource>();
                if (source != null)
                {
                    MusicClips[(int) music] = source.clip;
                }
            }
        }

        /// <summary>
        /// Builds the asset name for a track. Each character's first track uses its own name,
        /// variant 2 uses a "TS_ext_1_" prefix, the sped-up variant uses "TS_ext_2_", and the map
        /// variant uses "TS_Map_". Any value not listed returns an empty string.
        /// </summary>
        private string ToClipName(Music music)
        {
            var name = string.Empty;
            switch (music)
            {
                case Music.GoblinKing1:
                    name = "GoblinKing";
                    break;
                case Music.GoblinKing2:
                    name = "TS_ext_1_goblin_king";
                    break;
                case Music.GoblinKingSpedUp:
                    name = "TS_ext_2_goblin_king";
                    break;
                case Music.GoblinKingMap:
                    name = "TS_Map_GoblinKing";
                    break;
                case Music.LichKing1:
                    name = "LichKing";
                    break;
                case Music.LichKing2:
                    name = "TS_ext_1_lich_king";
                    break;
                case Music.LichKingSpedUp:
                    name = "TS_ext_2_lich_king";
                    break;
                case Music.LichKingMap:
                    name = "TS_Map_LichKing";
                    break;
                case Music.JungleKing1:
                    name = "KingOfTheJungle";
                    break;
                case Music.JungleKing2:
                    name = "TS_ext_1_jungle_king";
                    break;
                case Music.JungleKingSpedUp:
                    name = "TS_ext_2_jungle_king";
                    break;
                case Music.JungleKingMap:
                    name = "TS_Map_JungleKing";
                    break;
                case Music.SausageKing1:
                    name = "SausageKingOfChicago";
                    break;
                case Music.SausageKing2:
                    name = "TS_ext_1_sausage_king";
                    break;
                case Music.SausageKingSpedUp:
                    name = "TS_ext_2_sausage_king";
                    break;
                case Music.SausageKingMap:
                    name = "TS_Map_SausageKing";
                    break;
                case Music.QueenBee1:
                    name = "QueenBee";
                    break;
                case Music.QueenBee2:
                    name = "TS_ext_1_bee_queen";
                    break;
                case Music.QueenBeeSpedUp:
                    name = "TS_ext_2_bee_queen";
                    break;
                case Music.QueenBeeMap:
                    name = "TS_Map_BeeQueen";
                    break;
                case Music.NileQueen1:
                    name = "QueenOfTheNile";
                    break;
                case Music.NileQueen2:
                    name = "TS_ext_1_nile_queen";
                    break;
                case Music.NileQueenSpedUp:
                    name = "TS_ext_2_nile_queen";
                    break;
                case Music.NileQueenMap:
                    name = "TS_Map_NileQueen";
                    break;
                case Music.SeaQueen1:
                    name = "SeaQueen";
                    break;
                case Music.SeaQueen2:
                    name = "TS_ext_1_sea_queen";
                    break;
                case Music.SeaQueenSpedUp:
                    name = "TS_ext_2_sea_queen";
                    break;
                case Music.SeaQueenMap:
                    name = "TS_Map_SeaQueen";
                    break;
                case Music.IceQueen1:
                    name = "IceQueen";
                    break;
                case Music.IceQueen2:
                    name = "TS_ext_1_ice_queen";
                    break;
                case Music.IceQueenSpedUp:
                    name = "TS_ext_2_ice_queen";
                    break;
                case Music.IceQueenMap:
                    name = "TS_Map_IceQueen";
                    break;
                case Music.DancingQueen1:
                    name = "DancingQueen";
                    break;
                case Music.DancingQueen2:
                    name = "TS_ext_1_dancing_queen";
                    break;
                case Music.DancingQueenSpedUp:
                    name = "TS_ext_2_dancing_queen";
                    break;
                case Music.DancingQueenMap:
                    name = "TS_Map_DancingQueen";
                    break;
                case Music.HomecomingKing1:
                    name = "HomecomingKing";
                    break;
                case Music.HomecomingKing2:
                    name = "TS_ext_1_homecoming_king";
                    break;
                case Music.HomecomingKingSpedUp:
                    name = "TS_ext_2_homecoming_king";
                    break;
                case Music.HomecomingKingMap:
                    name = "TS_Map_HomecomingKing";
                    break;
                case Music.HeartQueen1:
                    name = "QueenOfHearts";
                    break;
                case Music.HeartQueen2:
                    name = "TS_ext_1_heart_queen";
                    break;
                case Music.HeartQueenSpedUp:
                    name = "TS_ext_2_heart_queen";
                    break;
                case Music.HeartQueenMap:
                    name = "TS_Map_HeartQueen";
                    break;
                case Music.TheKing1:
                    name = "TheKing";
                    break;
                case Music.TheKing2:
                    name = "TS_ext_1_the_king";
                    break;
                case Music.TheKingSpedUp:
                    name = "TS_ext_2_the_king";
                    break;
                case Music.TheKingMap:
                    name = "TS_Map_TheKing";
                    break;
            }

            return name;
        }

        /// <summary>
        /// Gives the folder for a track. All four variants of a character share one folder, whose
        /// name can differ from the enum's, as with IceQueen under "SnowQueen". Any value not
        /// listed returns an empty string, so the load path begins with "/".
        /// </summary>
        private string ToClipPath(Music music)
        {
            var path = string.Empty;
            switch (music)
            {
                case Music.GoblinKing1:
                case Music.GoblinKingMap:
                case Music.GoblinKing2:
                case Music.GoblinKingSpedUp:
                    path = "GoblinKing";
                    break;
                case Music.LichKing1:
                case Music.LichKingMap:
                case Music.LichKing2:
                case Music.LichKingSpedUp:
                    path = "LichKing";
                    break;
                case Music.JungleKing1:
                case Music.JungleKingMap:
                case Music.JungleKing2:
                case Music.JungleKingSpedUp:
                    path = "JungleKing";
                    break;
                case Music.SausageKing1:
                case Music.SausageKingMap:
                case Music.SausageKing2:
                case Music.SausageKingSpedUp:
                    path = "SausageKing";
                    break;
                case Music.QueenBee1:
                case Music.QueenBeeMap:
                case Music.QueenBee2:
                case Music.QueenBeeSpedUp:
                    path = "QueenBee";
                    break;
                case Music.NileQueen1:
                case Music.NileQueenMap:
                case Music.NileQueen2:
                case Music.NileQueenSpedUp:
                    path = "QueenOfTheNile";
                    break;
                case Music.SeaQueen1:
                case Music.SeaQueenMap:
                case Music.SeaQueen2:
                case Music.SeaQueenSpedUp:
                    path = "SeaQueen";
                    break;
                case Music.IceQueen1:
                case Music.IceQueenMap:
                case Music.IceQueen2:
                case Music.IceQueenSpedUp:
                    path = "SnowQueen";
                    break;
                case Music.DancingQueen1:
                case Music.DancingQueenMap:
                case Music.DancingQueen2:
                case Music.DancingQueenSpedUp:
                    path = "DancingQueen";
                    break;
                case Music.HomecomingKing1:
                case Music.HomecomingKingMap:
                case Music.HomecomingKing2:
                case Music.HomecomingKingSpedUp:
                    path = "HomecomingKing";
                    break;
                case Music.HeartQueen1:
                case Music.HeartQueenMap:
                case Music.HeartQueen2:
                case Music.HeartQueenSpedUp:
                    path = "QueenOfHearts";
                    break;
                case Music.TheKing1:
                case Music.TheKingMap:
                case Music.TheKing2:
                case Music.TheKingSpedUp:
                    path = "TheKing";
                    break;
            }

            return path;
        }
    }
}
