using System.IO;
using System.Linq;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Players.Profiles;
using Bellalin.Common.Models.Settings;
using Dramelix.PlatformSpecific.Persistence;
using Xunit;
using Xunit.Abstractions;
namespace Bellalin.Tests
{
    [Collection("Unlocks")]
    public class TmpCheckTests
    {
        ITestOutputHelper o; public TmpCheckTests(ITestOutputHelper o) { this.o = o; }
        [Fact]
        public void WithPlayGames()
        {
            GooglePlayGames.PlayGamesPlatform.InitializeInstance(new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder().EnableSavedGames().Build());
            string folder = ModelSetup.NewFolder();
            GameServiceSettings gss = ModelSetup.AndroidServiceSettings();
            var repo = new AndroidPlayerRepository(gss, folder);
            var p = new NetworkProfile(new PlayerId(PlayerType.ANDROID_USER, 77ul, 0), "P", repo, new Settings(gss), gss.PlatformServicesType, ModelSetup.AndroidEntitlements());
            repo.Update(0f);
            p.SoundVolume = 3;
            bool saved = false;
            p.AttemptToSaveGame(() => saved = true, true);
            for (int i = 0; i < 10 && !saved; i++) repo.Update(0.1f);
            o.WriteLine("saved " + saved + " files " + string.Join(",", Directory.GetFiles(folder).Select(f => f + ":" + new FileInfo(f).Length)) + " synced " + p.Stats.DateLastSynced + " id " + p.Stats.Id);
            var repo2 = new AndroidPlayerRepository(gss, folder);
            var q = new NetworkProfile(new PlayerId(PlayerType.ANDROID_USER, 77ul, 0), "P", repo2, new Settings(gss), gss.PlatformServicesType, ModelSetup.AndroidEntitlements());
            o.WriteLine("before update vol " + q.SoundVolume + " synced " + q.Stats.DateLastSynced);
            repo2.Update(0f);
            o.WriteLine("after vol " + q.SoundVolume + " synced " + q.Stats.DateLastSynced + " files " + string.Join(",", Directory.GetFiles(folder)));
        }
    }
}
