/*
 * Checks that options chosen in the menus take effect and are still there after a restart, in two
 * ways. The language test scripts two host runs through HostRun with click, frame and screen
 * commands and reads menu labels from the dumped screens. The volume test builds the Android
 * platform services on a data folder, sets an OptionsMenu's commands, forces a save and then
 * starts the platform again on the same folder to read the profile back. StartPlatform fills the
 * shared services, profiles and settings fields, so it must run before RunSeconds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Bellalin.Common.Models.Commands;
using Bellalin.Common.Models.Games;
using Bellalin.Common.Models.Games.States;
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.Network.Messages;
using Bellalin.Common.Models.Persistence;
using Bellalin.Common.Models.PlatformServices;
using Bellalin.Common.Models.Players.Profiles;
using Bellalin.Common.Models.Resources;
using Bellalin.Common.Models.Settings;
using Dramelix.PlatformSpecific;
using UnityEngine;
using Xunit;

namespace Bellalin.Tests
{
    [Collection("Host")]
    public class OptionsTests
    {
        private IPlatformServices services;
        private IPlayerProfileFactory profiles;
        private Settings settings;

        /// <summary>The Android platform on the save folder, run until its fallback profile is loaded.</summary>
        private IPlayerProfile StartPlatform(string folder)
        {
            Engine.Reset();
            this.services = PlatformServicesFactory.CreateFactory().CreatePlatformServices(folder, Path.Combine(folder, "cache"));
            this.settings = new Settings(this.services.GameServiceSettings);
            this.profiles = this.services.CreatePlayerProfileFactory(new Bellalin.Unity.Assets.Graphics.UnityPictureFactory(), this.settings);
            // The returned session manager is not kept; the call is made for its effect on the
            // services.
            this.services.CreateSessionManager(null, null, new NetworkMessageFactory(), null, null, null, null, this.settings, null, null);
            // In PlatformTests the fallback profile appears between 2.5 and 3.5 seconds, so 3.5
            // seconds of frames is enough for PrimaryProfile to be set.
            this.RunSeconds(3.5f);
            return this.profiles.ProfileManager.PrimaryProfile;
        }

        private void RunSeconds(float seconds)
        {
            // Steps in fixed 1/60 s frames, about 210 for 3.5 s and 12 for 0.2 s. Each frame runs
            // the engine first, then the platform services and the shared player repository with
            // Time.deltaTime, so pending loads and saves move forward.
            for (float time = 0; time < seconds; time += 1f / 60f)
            {
                Engine.RunFrame(1f / 60f);
                this.services.Update(Time.deltaTime);
                PlayerRepositoryBase.Instance.Update(Time.deltaTime);
            }
        }

        private static ICommand Command(OptionsMenu menu, StringId id)
        {
            // Single throws if no option, or more than one, carries a command with this id.
            return menu.Options.Select(option => option.InnerCommand).Single(command => command.Id == id);
        }

        [Fact]
        public void AChosenLanguageShowsTheMenusInItNowAndAfterARestart()
        {
            // Path prefixes of the options popup and the extras menu, as the screen dump names
            // them.
            const string Menu = "PopupCanvas/Popup/OptionsMenuPrefab(Clone)/Menu/";
            const string Extras = "GlobalCanvas/SelectModePrefab(Clone)/Menu/";
            string folder = HostRun.NewDataFolder();
            HostRun.SaveStoryVictory(folder);

            // Each tap on the language steps once: English, Arabic, Czech, Danish, German.
            var commands = new List<string> { "frames 600", "click PopupCanvas/TitlePrefab(Clone)/Menu/ViewExtras", "frames 30", "click " + Extras + "ViewSettings", "frames 60", "click " + Menu + "Language", "frames 30", "screen" };
            // One tap before the first screen plus these three gives four steps from English,
            // which ends on German.
            for (int tap = 0; tap < 3; tap++)
            {
                commands.AddRange(new[] { "click " + Menu + "Language", "frames 30" });
            }
            // The back button and GoBack leave the options and extras menus before quitting, so
            // the second run starts from the title.
            commands.AddRange(new[] { "screen", "button Joy1-Back", "frames 60", "click " + Extras + "GoBack", "frames 120", "quit" });
            // Text before the first dump lands in screens[0]. So screens[1] follows the first tap
            // and screens[2] follows the fourth.
            string[] screens = HostRun.Run(folder, commands.ToArray()).Split("> screen");

            // Arabic falls back to the English texts; German has its own.
            Assert.Contains("العربية", screens[1]);
            Assert.Contains(Menu + "Language/Label: Language", screens[1]);
            Assert.Contains("Deutsch", screens[2]);
            Assert.Contains(Menu + "Language/Label: Sprache", screens[2]);

            // The title saved the choice: the next start's menus are German.
            string output = HostRun.Run(folder, "frames 600", "click PopupCanvas/TitlePrefab(Clone)/Menu/ViewExtras", "frames 30", "screen", "quit");
            Assert.Contains(Extras + "ViewSettings/Label: Einstellungen", output);
        }

        [Fact]
        public void AVolumeAndALanguageChosenInTheOptionsAreThereAfterANewLoad()
        {
            // The platform gets a "persistent" subfolder of a fresh data folder, and it has to
            // exist before the services start.
            string folder = Path.Combine(HostRun.NewDataFolder(), "persistent");
            Directory.CreateDirectory(folder);
            var profile = this.StartPlatform(folder);
            // Only the profile manager, an empty input manager, the settings and a silent sound
            // player are given; the options menu receives this Versus.
            var versus = new Versus(this.profiles.ProfileManager, null, new InputManager(new List<IController>()), null, null, null, null, this.settings, new SilentSoundPlayer(), null, null, null, null);
            var general = new OptionsMenu(profile, NullController.Instance, null, this.settings, new SilentSoundPlayer(), OptionsMenu.OptionsMenuState.General, versus, false);
            general.Enter(null);

            // The menu's Norwegian must be one that a save can hold.
            var language = (ArgumentCommand<StringId>)Command(general, StringId.Language);
            // The name is taken from the supported list, so the index set below maps back to it.
            // Single fails if no culture name, or more than one, ends in "-NO".
            string norwegian = this.settings.SupportedCultures.Single(culture => culture.Name.EndsWith("-NO")).Name;
            language.SelectedIndex = Array.FindIndex(this.settings.SupportedCultures, culture => culture.Name == norwegian);
            // Executing the sound-settings command leaves the sound submenu in NextGameState,
            // which is entered with the general menu as its previous state.
            Command(general, StringId.SoundSettings).Execute();
            var sound = (OptionsMenu)general.NextGameState;
            sound.Enter(general);
            // A value different from the current one, so that the check after the reload can tell
            // a saved value from the one already there.
            int volume = profile.MusicVolume == 3 ? 4 : 3;
            var music = (ArgumentCommand<int>)Command(sound, StringId.MusicVolume);
            // Options holds the volume values themselves, so IndexOf on them gives the index to
            // select (-1 if the value is absent).
            music.SelectedIndex = Array.IndexOf((object[])music.Options, volume);
            bool saved = false;
            // The callback sets saved once the forced save completes; 0.2 s of frames lets the
            // repository finish.
            profile.AttemptToSaveGame(() => saved = true, true);
            this.RunSeconds(0.2f);
            Assert.True(saved);

            // Starting again on the same folder replaces the fields and loads the profile from
            // what was saved.
            var loaded = this.StartPlatform(folder);

            Assert.Equal(volume, loaded.MusicVolume);
            Assert.Equal(norwegian, loaded.CultureInfo.Name);
        }
    }
}
