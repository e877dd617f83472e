/*
 * Runs session managers for several simulated machines in memory. MemoryService acts as the
 * session service and the wire: the first create request opens the session, later create or join
 * requests add members, and every delivery is serialized and read back. Machine wires settings, a
 * keyboard, profiles and puzzle maps into a SessionManager with a MemoryTransport. Run pumps each
 * machine's transport and then its manager for 30 frames, so a message sent in one frame is
 * delivered by a later transport Update. One test has a client join a host, move seats through the
 * host and follow the game start; the other seats local controllers in a session without network.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Bellalin.Common.Models.Entitlements;
using Bellalin.Common.Models.Games.Modes.Puzzle;
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.Network;
using Bellalin.Common.Models.Network.Messages;
using Bellalin.Common.Models.Notifications;
using Bellalin.Common.Models.Persistence;
using Bellalin.Common.Models.PlatformServices;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Players.Brains;
using Bellalin.Common.Models.Players.Profiles;
using Bellalin.Common.Models.Sessions;
using Bellalin.Common.Models.Settings;
using Bellalin.Unity.Assets.Input;
using Bellalin.Unity.Assets.PuzzleMode;
using Xunit;

namespace Bellalin.Tests
{
    /// <summary>
    /// The session service and the wire between machines, in memory, with one session: the first
    /// create request opens it (its sender hosts), a later create (matchmaking) or join request
    /// joins it; direct messages go to the machine that holds the player. Every message is
    /// written and read back as bytes.
    /// </summary>
    internal sealed class MemoryService
    {
        /// <summary>
        /// Members in join order, each pairing a player with the machine that holds it; members[0]
        /// is the host and is named as host in every message.
        /// </summary>
        private readonly List<Tuple<PlayerId, MemoryTransport>> members = new List<Tuple<PlayerId, MemoryTransport>>();
        private readonly NetworkMessageFactory factory = new NetworkMessageFactory();
        /// <summary>
        /// The one session id that every connected message carries.
        /// </summary>
        private readonly SessionId sessionId = new SessionId(77ul);
        private NetworkSessionSettings sessionSettings;
        private int maxNetworkPlayers;

        public MemoryTransport Connect(ulong machineId)
        {
            return new MemoryTransport(this, machineId);
        }

        public void FromMachine(MemoryTransport machine, NetworkMessage message)
        {
            // Other service messages are dropped.
            if (message.MessageType != NetworkMessageType.NetworkCreateSession && message.MessageType != NetworkMessageType.NetworkJoinSession)
            {
                return;
            }

            var request = (NetworkSessionNetworkMessage)message;
            // Only the first listed player of a request joins.
            PlayerId joiner = request.Players[0];
            // The first request fixes the session settings and the player limit; settings in later
            // requests are ignored.
            if (members.Count == 0)
            {
                sessionSettings = request.Settings;
                maxNetworkPlayers = request.Settings.MaxTotalPlayers;
            }
            foreach (var member in members)
            {
                // Existing members are told before the joiner is added, so the joiner gets no
                // player-connected message about itself.
                Deliver(member.Item2, new NetworkPlayerNetworkMessage(NetworkMessageType.NetworkPlayerConnected, joiner, machine.MachineId, members[0].Item1, null, 0, 0, null));
            }
            members.Add(Tuple.Create(joiner, machine));
            // The joiner's reply lists every member, itself included, with one player per machine
            // (the array of 1s) and members[0] as host.
            Deliver(machine, new NetworkSessionNetworkMessage(NetworkMessageType.NetworkSessionConnected, PlayerId.Empty, sessionId, members[0].Item1,
                members.Select(m => m.Item1).ToArray(), members.Select(m => m.Item2.MachineId).ToArray(), members.Select(m => 1).ToArray(),
                maxNetworkPlayers, sessionSettings, SessionState.None, 0));
        }

        public void Direct(NetworkMessage message, PlayerId playerId)
        {
            // First throws if no member holds the player.
            Deliver(members.First(m => m.Item1 == playerId).Item2, message);
        }

        private void Deliver(MemoryTransport machine, NetworkMessage message)
        {
            // The bytes round trip means each machine receives a freshly read message, so a
            // message type that does not serialize and read back fully fails here.
            var stream = new MemoryStream();
            message.Serialize(new BinaryWriter(stream), NetworkMessage.DefaultSerializationSettings);
            stream.Position = 0;
            // Delivery is queued, and handlers see the message only in the receiving transport's
            // Update.
            machine.Inbox.Enqueue(factory.ReadMessage(message.Sender, new BinaryReader(stream), null));
        }
    }

    internal sealed class MemoryTransport : INetworkTransport
    {
        private readonly MemoryService service;

        public MemoryTransport(MemoryService service, ulong machineId)
        {
            this.service = service;
            MachineId = machineId;
        }

        public ulong MachineId { get; private set; }

        public readonly Queue<NetworkMessage> Inbox = new Queue<NetworkMessage>();

        public event EventHandler<NetworkMessageEventArgs> MessageReceived;

        public void SendServiceMessage(NetworkMessage message)
        {
            service.FromMachine(this, message);
        }

        public void SendDirectMessage(NetworkMessage message, PlayerId playerId)
        {
            service.Direct(message, playerId);
        }

        public void Update(float elapsedTime)
        {
            // The loop checks the count each time, so messages queued to this inbox by handlers
            // during the loop are also raised in this call.
            while (Inbox.Count > 0)
            {
                MessageReceived?.Invoke(this, new NetworkMessageEventArgs(Inbox.Dequeue()));
            }
        }
    }

    /// <summary>
    /// The platform's part: one signed-in player per machine; everyone else is known by id only.
    /// </summary>
    internal sealed class OnePlayerProfiles : PlayerProfileFactory
    {
        private readonly NetworkProfile primary;

        public OnePlayerProfiles(ISettings settings, EntitlementManager entitlements, PlayerId playerId, string name)
            : base(null, settings, new NullPlayerRepository(), entitlements, null)
        {
            primary = new NetworkProfile(playerId, name, new NullPlayerRepository(), settings, PlatformServicesType.GooglePlayGames, entitlements);
            // Called only after primary is assigned, because CreatePrimaryProfile returns that
            // field and would give null before it.
            UpdatePrimaryProfile();
        }

        public override INetworkProfile CreateNetworkProfile(PlayerId playerId)
        {
            // The local id always returns the one primary profile; any other id gets a new profile
            // on every call.
            return playerId == primary.PlayerId ? primary : new NetworkProfile(playerId, string.Empty, null, EntitlementManager);
        }

        protected override IPlayerProfile CreatePrimaryProfile(ISettings settings)
        {
            return primary;
        }
    }

    /// <summary>
    /// One machine: its settings, keyboard, profiles and session manager, joined as GameView joins them.
    /// </summary>
    internal sealed class Machine
    {
        public readonly Settings Settings = new Settings(ModelSetup.AndroidServiceSettings());
        public readonly IController Keyboard = new KeyboardController();
        public readonly MemoryTransport Transport;
        public readonly SessionManager Sessions;
        public readonly PlayerId PlayerId;
        public readonly InputManager Input;
        /// <summary>
        /// A field initializer, so each Machine loads its own puzzle maps before the constructor
        /// body runs.
        /// </summary>
        public readonly PuzzleModeFactory Puzzles = LoadPuzzles();

        /// <summary>
        /// A machine on the in-memory service, or, with no service, one with no network (as on Android).
        /// </summary>
        public Machine(MemoryService service, ulong id)
        {
            // The machine id doubles as the network player id, at index 0.
            PlayerId = new PlayerId(PlayerType.Network, id, 0);
            Input = new InputManager(new List<IController> { Keyboard });
            EntitlementManager entitlements = ModelSetup.AndroidEntitlements();
            var profiles = new OnePlayerProfiles(Settings, entitlements, PlayerId, "Player " + id);
            var players = new PlayerFactory(new PlayerBrainFactory(Input, Settings), profiles);
            // With no service, Transport is null; Run dereferences Transport, so only machines
            // made with a service can be passed to it.
            Transport = service == null ? null : service.Connect(id);
            Sessions = new SessionManager(Settings, Input, new NotificationFactory(Settings), new NotificationManager(), null, players, profiles, new Bellalin.Common.Models.Network.Voice.NullMicrophone(), new NullNetworkConnectionManager(), new NetworkMessageFactory(), Transport, null, Puzzles, null, entitlements);
        }

        /// <summary>
        /// The puzzle index maps GameView.LoadPuzzleModeFactory loads.
        /// </summary>
        private static PuzzleModeFactory LoadPuzzles()
        {
            ModelSetup.UseGameResources();
            var loader = new PuzzleLoader();
            var puzzles = new PuzzleModeFactory(loader.Load, loader);
            // Parallel arrays: files[i] holds the index maps for maps[i].
            var maps = new[] { PuzzleFormat.Story, PuzzleFormat.StoryInfinipuzzle, PuzzleFormat.Practice, PuzzleFormat.Freeplay, PuzzleFormat.Matchup, PuzzleFormat.TugOfWar };
            var files = new[] { "StoryMainData", "StoryInfinipuzzleData", "DifficultPracticePuzzlesData", "InfinipuzzleData", "MultiplayerData", "TugOfWarData" };
            for (int i = 0; i < maps.Length; i++)
            {
                puzzles.AddPuzzleIndexMaps(maps[i], UnityEngine.Resources.Load<UnityEngine.TextAsset>("PuzzleData/" + files[i]).bytes);
            }
            puzzles.InitializePlayedPuzzlesCache();
            return puzzles;
        }

        public NetworkSession Session
        {
            // The cast throws if the current session is not a NetworkSession.
            get { return (NetworkSession)Sessions.CurrentSession; }
        }
    }

    [Collection("Host")]
    public class SessionTests
    {
        private static void Run(params Machine[] machines)
        {
            // Within a frame, each machine's transport first raises what has arrived, then its
            // manager updates and may send, and those messages wait for a later transport Update.
            for (int frame = 0; frame < 30; frame++)
            {
                foreach (var machine in machines)
                {
                    machine.Transport.Update(1f / 60f);
                    machine.Sessions.Update(1f / 60f);
                }
            }
        }

        private static PlayerId[] Seats(Machine machine)
        {
            // A seat shows a player id only for a human with a profile; robots and empty seats
            // read as Empty.
            return machine.Session.Players.Select(p => p.Profile == null || !p.PlayerType.IsHuman() ? PlayerId.Empty : p.Profile.PlayerId).ToArray();
        }

        [Fact]
        public void AClientJoinsTheHostsLobbySwapsItsSeatThroughTheHostAndFollowsTheGameStart()
        {
            var service = new MemoryService();
            var host = new Machine(service, 1001);
            var client = new Machine(service, 2002);

            host.Sessions.CreateNetworkSession(host.Keyboard, SessionPrivacy.Public);
            Run(host);
            Assert.Equal(SessionState.InLobby, host.Sessions.SessionState);
            Assert.True(host.Session.IsLocalPlayerHost);

            // Matchmaking sends a create request, which the service treats as a join because the
            // host is already a member.
            client.Sessions.ConnectToMatchmakingSession(client.Keyboard);
            Run(host, client);

            // Both machines seat the two players the same way: the host first, the client next.
            Assert.Equal(SessionState.InLobby, client.Sessions.SessionState);
            Assert.False(client.Session.IsLocalPlayerHost);
            var seats = new[] { host.PlayerId, client.PlayerId, PlayerId.Empty, PlayerId.Empty };
            Assert.Equal(seats, Seats(host));
            Assert.Equal(seats, Seats(client));
            // Each machine sees the other's player as a Network player.
            Assert.Equal(PlayerType.Network, host.Session.Players[1].PlayerType);
            Assert.Equal(PlayerType.Network, client.Session.Players[0].PlayerType);

            // The client asks to move right; only the host moves seats, and the client follows.
            client.Session.MoveSimulation(client.Session.Players[1], true);
            Assert.Equal(seats, Seats(client));
            Run(host, client);
            seats = new[] { host.PlayerId, PlayerId.Empty, client.PlayerId, PlayerId.Empty };
            Assert.Equal(seats, Seats(host));
            Assert.Equal(seats, Seats(client));

            var clientRounds = new List<RoundChangeType>();
            // Subscribed before StartGame, so the client's GameStart round change is recorded.
            client.Session.RoundChange += (sender, e) => clientRounds.Add(e.RoundChangeType);
            host.Session.StartGame();
            Run(host, client);
            Assert.Equal(SessionState.InGame, host.Sessions.SessionState);
            Assert.Equal(SessionState.InGame, client.Sessions.SessionState);
            Assert.Contains(RoundChangeType.GameStart, clientRounds);
        }

        [Fact]
        public void ALocalGuestTakesAnEmptySeatBeforeARobotsAndASeatLeftEmptyIsTakenAgain()
        {
            var machine = new Machine(null, 3003);
            machine.Sessions.CreateLocalSession(machine.Keyboard);
            ISession session = machine.Sessions.CurrentSession;
            // Gamepad1 to Gamepad4, named Joy1 to Joy4.
            var pads = Enumerable.Range(0, 4).Select(i => (IController)new UnityController(ControllerId.Gamepad1 + i, "Joy" + (i + 1), PlatformType.Android)).ToArray();

            // A new player's lobby seats computer players beside the host; the host empties seat 2.
            Assert.All(session.Players.Skip(1), p => Assert.True(p.PlayerType.IsRobot()));
            session.Players[2].AdvanceToPreviousType();
            Assert.True(session.AddLocalPlayer(pads[1]));
            // The same pad cannot be added twice.
            Assert.False(session.AddLocalPlayer(pads[1]));
            Assert.True(session.AddLocalPlayer(pads[2]));
            // pads[1] took the emptied seat 2 before pads[2] replaced the robot in seat 1. The
            // robot in seat 3 stays, with no controller.
            Assert.Equal(new[] { machine.Keyboard, pads[2], pads[1], NullController.Instance }, session.Players.Select(p => p.LocalController));
            Assert.Equal(new[] { PlayerType.Local, PlayerType.Local, PlayerType.Local, PlayerType.RobotBeginner }, session.Players.Select(p => p.PlayerType));

            // The guest in seat 1 leaves; the next controller sits down there.
            session.Players[1].RevertToNone(false);
            // Seat 1 is empty again, so pads[3] takes it instead of the robot's seat 3.
            Assert.True(session.AddLocalPlayer(pads[3]));
            Assert.Same(pads[3], session.Players[1].LocalController);
            Assert.Equal(1, session.Players[1].Slot);
        }
    }
}
