/*
 * Integration tests boot the game against a stub GameSparks backend and drive the leaderboard,
 * player profile and social modules through their callback APIs. Boot waits for sign-in. Call
 * turns each module's success and error callbacks into a blocking return or a thrown
 * GameBackendServiceException by pumping the engine loop. OtherClient plays a second player by
 * sending log events straight to the backend. The tests share the stub held by GameHost: some swap
 * its event handlers, stop it or reset the SDK URL, and the handler swap and the stop are undone
 * in finally blocks.
 */
using System;
using System.Collections.Generic;
using BrataRen.Framework.Services.GameBackend;
using BrataRen.Framework.Services.GameBackend.Leaderboard;
using BrataRen.Framework.Services.GameBackend.PlayerProfile;
using BrataRen.Framework.Services.GameBackend.Social;
using BrataRen.MergeDragons;
using GameSparks.Api.Requests;
using Newtonsoft.Json.Linq;
using Stubs.Sdk;
using UnityEngine;
using Xunit;

public class GameBackendModuleTests : GameTest
{
    /// <summary>Starts the game as the host does and waits until it has signed in to the backend.</summary>
    static void Boot()
    {
        Restart();
        GameHost.Boot();
        // The test fails here if the backend service does not report authentication within the
        // limit of 300 given to RunUntil.
        Assert.True(EngineLoop.RunUntil(() => GGServices.GetGameBackendService().IsAuthenticated, 300));
    }

    static T Module<T>() { return GGServices.GetGameBackendService().GetModule<T>(); }

    /// <summary>Runs a module call until it answers; returns its result, or throws the error it reached onError with.</summary>
    static T Call<T>(Action<Action<T>, Action<GameBackendServiceException>> call)
    {
        T result = default(T);
        GameBackendServiceException error = null;
        bool answered = false;
        // Both callbacks set answered, so the loop stops on either outcome. On error, result stays
        // default(T).
        call(r => { result = r; answered = true; }, e => { error = e; answered = true; });
        Assert.True(EngineLoop.RunUntil(() => answered, 300));
        // Rethrowing the captured exception lets tests check failures with Assert.Throws.
        if (error != null) throw error;
        return result;
    }

    /// <summary>
    /// Adapts calls whose success callback takes no value. Success is reported as true, and an
    /// error still throws.
    /// </summary>
    static bool Call(Action<Action, Action<GameBackendServiceException>> call)
    {
        return Call<bool>((ok, fail) => call(() => ok(true), fail));
    }

    /// <summary>Another player's client: runs the backend script with these attributes as the game's client would.</summary>
    internal static void OtherClient(string eventKey, params (string key, object value)[] attributes)
    {
        var request = new LogEventRequest().SetEventKey(eventKey);
        foreach (var (key, value) in attributes)
        {
            // Strings go as string attributes. Every other value is converted to long, so 300 and
            // 1 are sent as numbers.
            if (value is string text) request.SetEventAttribute(key, text);
            else request.SetEventAttribute(key, Convert.ToInt64(value));
        }
        bool answered = false;
        // A response with errors fails the assertion inside the callback.
        request.Send(response => { Assert.False(response.HasErrors); answered = true; });
        Assert.True(EngineLoop.RunUntil(() => answered, 300));
    }

    [Fact]
    public void Modules_PostAndRankScores_SetAUniqueNameAndReadTheProfile_ConnectFacebookAndListGameFriends_ThroughGameSparks()
    {
        Boot();
        // The rival gets a fresh 32-character hex id, so its scores and name cannot mix with
        // another player's.
        string me = GGServices.GetUserService().GetUserID(), rival = Guid.NewGuid().ToString("N");
        var leaderboard = Module<LeaderboardGBSModule>();
        var board = Call<ILeaderboardRemoteAdapter>((ok, fail) => leaderboard.GetLeaderboard(LeaderboardGBSModuleConsts.GS_LB_GLOBAL_OVERALL_RESET_WEEKLY, ok, fail));
        Assert.IsType<GameSparksLeaderboardRemoteAdapter>(board);
        Call((ok, fail) => board.SetScore(120, 2, "Aria", ok, fail));
        OtherClient("setScoreFromClient", ("servogramUserID", rival), ("score", 300), ("statusID", 1), ("displayName", "Bryn"), ("data", "{}"));
        // The board is fetched again because the first adapter's rankings were read before either
        // score was posted.
        board = Call<ILeaderboardRemoteAdapter>((ok, fail) => leaderboard.GetLeaderboard(LeaderboardGBSModuleConsts.GS_LB_GLOBAL_OVERALL_RESET_WEEKLY, ok, fail));
        var ranked = board.Rankings.FindAll(r => r.ItIsMe || r.PlayerName == "Bryn");
        // Bryn's 300 is expected before Aria's 120, and only Aria's row is flagged as the local
        // player.
        Assert.Equal(new[] { ("Bryn", 300, 1, false), ("Aria", 120, 2, true) }, ranked.ConvertAll(r => (r.PlayerName, r.Score, r.StatusID, r.ItIsMe)));
        Assert.True(ranked[0].Rank < ranked[1].Rank);

        var profile = Module<PlayerProfileGBSModule>();
        OtherClient("setDisplayName", ("servogramUserID", rival), ("displayName", "Bryn"), ("shouldBeUnique", 1));
        // The lowercase "bryn" is refused although Bryn was claimed with different case, and the
        // error JSON carries TAKEN.
        var refused = Assert.Throws<GameBackendServiceException>(() => Call((ok, fail) => profile.SetDisplayName("bryn", true, ok, fail)));
        Assert.Contains("TAKEN", refused.rawAsJSON);
        Call((ok, fail) => profile.SetDisplayName("Aria", true, ok, fail));
        var data = Call<PlayerProfileData>((ok, fail) => profile.GetPlayerProfileData(ok, fail));
        Assert.Equal(("Aria", me), (data.DisplayName, data.IDMappings["servogramUserID"]));

        // Stub users take a token, an id, a name, then friend ids. fb-cai has no game account, so
        // it never becomes a game friend.
        GameHost.Backend.PutFacebookUser("token-aria", "fb-aria", "Aria F.", "fb-bryn", "fb-cai");
        GameHost.Backend.PutFacebookUser("token-bryn", "fb-bryn", "Bryn F.", "fb-aria");
        // The rival connects first, so its account is linked to fb-bryn before Aria's friend list
        // is read.
        OtherClient("connectWithFacebook", ("deviceAuthPlayerID", "rival-device"), ("servogramUserID", rival), ("facebookUserAccessToken", "token-bryn"));
        FacebookSdk.LogIn("fb-aria", "token-aria");
        var social = Module<SocialGBSModule>();
        var user = Call<ISocialUser>((ok, fail) => social.Connect(ok, fail));
        Assert.Equal(("Aria F.", "fb-aria", "facebook", true), (user.Name, user.SocialNetworkUserId, user.SocialNetworkType, social.IsConnected));
        Assert.Equal("fb-aria", Call<PlayerProfileData>((ok, fail) => profile.GetPlayerProfileData(ok, fail)).IDMappings["facebookUserID"]);
        var friend = Assert.Single(Call<ISocialUser[]>((ok, fail) => social.RequestGameFriendList(ok, fail)));
        Assert.Equal((rival, "Bryn F.", "fb-bryn"), (friend.Id, friend.Name, friend.SocialNetworkUserId));
        // The GameSparks adapter sends no app invites: it refuses them.
        Assert.Throws<NotSupportedException>(() => social.AppInvite(new Dictionary<string, object>(), ids => { }, e => { }));

        // The trailing true asks for the board limited to friends, as in the friends query of the
        // second test. Bryn's row carries the fb-bryn social user, while Aria's own row has none.
        var friends = Call<ILeaderboardRemoteAdapter>((ok, fail) => leaderboard.GetLeaderboard("global_overall_resetWeekly", ok, fail, 0, false, true)).Rankings;
        Assert.Equal(new[] { ("Bryn", "fb-bryn"), ("Aria", null) }, friends.ConvertAll(r => (r.PlayerName, r.SocialUser?.SocialNetworkUserId)));
    }

    [Fact]
    public void Leaderboards_AskedForAtOnce_KeepTheirOwnNameAndRankings_AndAnUpdateRepeatsTheLastQuery()
    {
        Boot();
        OtherClient("setScoreFromClient", ("servogramUserID", Guid.NewGuid().ToString("N")), ("score", 300), ("statusID", 1), ("displayName", "Dara"), ("data", "{}"));
        var leaderboard = Module<LeaderboardGBSModule>();
        ILeaderboardRemoteAdapter all = null, friends = null;
        // Both requests are sent before the loop is pumped, so they are in flight together and
        // each answer must reach its own adapter.
        leaderboard.GetLeaderboard("all", board => all = board, e => throw e);
        leaderboard.GetLeaderboard("friends", board => friends = board, e => throw e, 0, false, true);
        Assert.True(EngineLoop.RunUntil(() => all != null && friends != null, 300));
        Assert.Equal(("all", "friends"), (all.Name, friends.Name));
        Assert.Contains(all.Rankings, r => r.PlayerName == "Dara");
        // Dara is not a friend, so the friends board leaves her out even though the full board
        // lists her.
        Assert.DoesNotContain(friends.Rankings, r => r.PlayerName == "Dara");

        // Update repeats the friends query, so the refreshed rankings still omit Dara.
        Call((ok, fail) => friends.Update(ok, fail));
        Assert.DoesNotContain(friends.Rankings, r => r.PlayerName == "Dara");
    }

    [Fact]
    public void PlayerProfile_OfAPlayerWhoseProfileHasNoSegments_IsReadWithNoSegments()
    {
        Boot();
        var getData = GameHost.Backend.Events["getData"];
        // Wraps the stored handler. DeepClone keeps the removal of segments from touching the data
        // the original handler returns.
        GameHost.Backend.Events["getData"] = (player, request) =>
        {
            var answer = (JObject)getData(player, request).DeepClone();
            ((JObject)answer["data"]["playerData"]).Remove("segments");
            return answer;
        };
        try
        {
            var data = Call<PlayerProfileData>((ok, fail) => Module<PlayerProfileGBSModule>().GetPlayerProfileData(ok, fail));
            Assert.Equal((GGServices.GetUserService().GetUserID(), 0), (data.IDMappings["servogramUserID"], data.Segments.Count));
        }
        finally { GameHost.Backend.Events["getData"] = getData; }
    }

    [Fact]
    public void Modules_WithTheContextNamingTheMock_AnswerFromTheMockAdapters()
    {
        // The variable is cleared right after Boot, so only this boot selects the mock adapters.
        Environment.SetEnvironmentVariable("GAME_BACKEND_ADAPTER", "Mock");
        try { Boot(); }
        finally { Environment.SetEnvironmentVariable("GAME_BACKEND_ADAPTER", null); }
        var board = Call<ILeaderboardRemoteAdapter>((ok, fail) => Module<LeaderboardGBSModule>().GetLeaderboard("any", ok, fail));
        Assert.IsType<MockLeaderboardRemoteAdapter>(board);
        // These names and the country TR come from the mock adapters, not from the backend stub.
        Assert.Equal("Player #1", board.Rankings[0].PlayerName);
        var profile = Module<PlayerProfileGBSModule>();
        Call((ok, fail) => profile.SetDisplayName("Aria", true, ok, fail));
        var data = Call<PlayerProfileData>((ok, fail) => profile.GetPlayerProfileData(ok, fail));
        Assert.Equal(("Aria", "TR"), (data.DisplayName, data.Country));
        Assert.Equal("Player 1", Call<ISocialUser>((ok, fail) => Module<SocialGBSModule>().Connect(ok, fail)).Name);
    }

    [Fact]
    public void Modules_WhenTheBackendCantBeReachedOrIsNotSignedIn_ReachOnErrorWithAGameBackendServiceException()
    {
        Boot();
        var leaderboard = Module<LeaderboardGBSModule>();
        // With the stub stopped, the leaderboard request ends in an error whose JSON mentions a
        // timeout.
        GameHost.Backend.Stop();
        try
        {
            var error = Assert.Throws<GameBackendServiceException>(() => Call<ILeaderboardRemoteAdapter>((ok, fail) => leaderboard.GetLeaderboard("any", ok, fail)));
            Assert.Contains("timeout", error.rawAsJSON);
        }
        finally { GameHost.Backend.Start(); }

        // After the restart the SDK URL is set to the stub again, and the test expects the profile
        // and social calls to reach onError.
        GameSparks.Core.GS.Url = GameHost.Backend.Url;
        Assert.Throws<GameBackendServiceException>(() => Call((ok, fail) => Module<PlayerProfileGBSModule>().SetDisplayName("Aria", ok, fail)));
        Assert.Throws<GameBackendServiceException>(() => Call<ISocialUser>((ok, fail) => Module<SocialGBSModule>().Connect(ok, fail)));
    }
}
