/*
 * Tests the moderation service directly, without screens. It covers sending a report and its
 * cooldown, fetching and saving the user's state, retrying a failed fetch, and telling the server
 * the player was informed. The constructor boots once only to learn the user ID; each test then
 * boots again through Boot, which restarts everything on the same save folder. Failures are
 * counted from log lines. The server can be stopped mid-test, and Dispose restarts it so later
 * tests find it running.
 */
using System.Threading.Tasks;
using BrataRen.Framework.Services.Velvinex;
using BrataRen.MergeDragons;
using Stubs.Servers;
using UnityEngine;
using Xunit;

public class ModerationTests : GameTest
{
    readonly ModerationServer server = GameHost.Moderation;
    readonly string userId;
    int stateFailures, informFailures;
    bool serverStopped;

    public ModerationTests()
    {
        Debug.Logged += countFailures;
        Boot();
        userId = GGServices.GetUserService().GetUserID();
        // Stops the loop started by this boot, so each test begins its own.
        EngineLoop.Quit();
    }

    /// <summary>
    /// Counts log lines carrying [80001] or [80002] into the two counters the retry and inform
    /// tests wait on.
    /// </summary>
    void countFailures(string line)
    {
        if (line.Contains("[80001]")) stateFailures++;
        if (line.Contains("[80002]")) informFailures++;
    }

    void StopServer() { server.Stop(); serverStopped = true; }
    void StartServer() { server.Start(); serverStopped = false; }

    // A new start of the game on the same save, as the host makes it.
    static VelvinexService Boot()
    {
        Restart();
        GameHost.Boot();
        return (VelvinexService)GGServices.GetVelvinexService();
    }

    [Fact]
    public void SubmitReport_ReachesTheServerAndStartsTheCooldown()
    {
        var velvinex = Boot();
        Task<bool> sent = velvinex.SubmitReport("friend-1", new ReportReason("other", "Other", "rude name"), "de");
        Assert.True(EngineLoop.RunUntil(() => sent.IsCompleted, 150) && sent.Result);

        var report = Assert.Single(server.Reports, r => r.ReporterUserId == userId);
        Assert.Equal(new[] { userId, "friend-1", "other", "rude name", "de" }, new[] { report.ReporterUserId, report.ReportedUserId, report.ReasonId, report.ReasonText, report.Language });
        Assert.False(velvinex.CanReport("friend-1"));
        Assert.True(velvinex.CanReport("friend-2"));
        // A relaunch still refuses a second report, so the cooldown is saved.
        Assert.False(Boot().CanReport("friend-1"));
    }

    [Fact]
    public void Start_FetchesTheBanTheServerHolds_AndSavesIt()
    {
        server.SetUserState(userId, "BANNED", "ban-1", 1900000000000, "other");
        var velvinex = Boot();
        Assert.True(EngineLoop.RunUntil(() => velvinex.GetUserState().IsBanned(), 150));
        Assert.Equal(1900000000000, velvinex.GetUserState().expireTimestamp);

        // With the server down, the next start still reads the ban from the save.
        StopServer();
        Assert.True(Boot().GetUserState().IsBanned());
    }

    [Fact]
    public void FailedStateFetch_IsRetriedAfter60SecondsThenAfter300()
    {
        StopServer();
        var velvinex = Boot();
        Assert.True(EngineLoop.RunUntil(() => stateFailures == 1, 150));
        // Nothing happens at 55 s, and the second attempt fails at 60 s. The next gap is 300 s:
        // still nothing at 290, and the ban arrives at 300.
        EngineLoop.Tick(55);
        Assert.False(EngineLoop.RunUntil(() => stateFailures > 1, 10));
        EngineLoop.Tick(5);
        Assert.True(EngineLoop.RunUntil(() => stateFailures == 2, 150));

        server.SetUserState(userId, "BANNED", "ban-1", null, "other");
        StartServer();
        EngineLoop.Tick(290);
        Assert.False(EngineLoop.RunUntil(() => velvinex.GetUserState().IsBanned(), 10));
        EngineLoop.Tick(10);
        Assert.True(EngineLoop.RunUntil(() => velvinex.GetUserState().IsBanned(), 150));
    }

    [Fact]
    public void SetUserInformed_ReachesTheServer_AndAPendingTagIsResentAtTheNextStart()
    {
        server.SetUserState(userId, "WARNED", "warning-1", null, "other");
        var velvinex = Boot();
        Assert.True(EngineLoop.RunUntil(() => velvinex.GetUserState().IsWarned(), 150));
        velvinex.SetUserInformed();
        Assert.True(EngineLoop.RunUntil(() => velvinex.GetUserState().IsInformed() && server.GetUserState(userId).IsInformed, 150));

        server.SetUserState(userId, "WARNED", "warning-2", 1900000000000, "other");
        velvinex = Boot();
        Assert.True(EngineLoop.RunUntil(() => velvinex.GetUserState().expireTimestamp == 1900000000000, 150));
        StopServer();
        velvinex.SetUserInformed();
        // With the server down, the local state clears at once and the failure is logged, while
        // the informed tag stays pending.
        Assert.True(velvinex.GetUserState().IsClear());
        Assert.True(EngineLoop.RunUntil(() => informFailures == 1, 150));

        StartServer();
        // The next start with the server up resends the pending tag.
        Assert.True(Boot().GetUserState().IsClear());
        Assert.True(EngineLoop.RunUntil(() => server.GetUserState(userId).IsInformed, 150));
    }

    public override void Dispose()
    {
        Debug.Logged -= countFailures;
        base.Dispose();
        // Restarts the shared server, after the base cleanup, only if this test stopped it.
        if (serverStopped) server.Start();
    }
}
