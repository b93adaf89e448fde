using System.Threading.Tasks;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Analytics;
using BrataRen.Framework.Services.Database;
using BrataRen.Framework.Services.User;
using BrataRen.Framework.Services.Velvinex;
using Stubs.Servers;
using UnityEngine;
using Xunit;
using Ctx = BrataRen.Framework.Context.Context;

public class ModerationTests : GameTest
{
    readonly ModerationServer server = new ModerationServer();
    readonly string userId;
    int stateFailures, informFailures;

    public ModerationTests()
    {
        server.Start();
        Ctx.GetInstance().CreateContext(VelvinexServiceConsts.Context.NAME);
        Ctx.GetInstance().PutData(VelvinexServiceConsts.Context.NAME, VelvinexServiceConsts.Context.KEY__URL, server.Url, true);
        Debug.Logged += countFailures;
        // The player's id, made and saved as at a first start.
        ServiceLocator.Instance.Register(new PersistencyService(), typeof(IPersistencyService));
        var users = ServiceLocator.Instance.Register(new UserService(), typeof(IUserService));
        ServiceLocator.Instance.StartServices();
        userId = users.GetUserID();
        ServiceLocator.Shutdown();
    }

    void countFailures(string line)
    {
        if (line.Contains("[80001]")) stateFailures++;
        if (line.Contains("[80002]")) informFailures++;
    }

    // A start of the game's services as GameLoader makes them, on the same save.
    static VelvinexService Boot()
    {
        Restart();
        var locator = ServiceLocator.Instance;
        locator.Register(new PersistencyService(), typeof(IPersistencyService));
        locator.Register(new UserService(), typeof(IUserService));
        locator.Register(new AnalyticsService(), typeof(IAnalyticsService));
        var velvinex = locator.Register(new VelvinexService(), typeof(IVelvinexService));
        locator.StartServices();
        return velvinex;
    }

    [Fact]
    public void SubmitReport_ReachesTheServerAndStartsTheCooldown()
    {
        var velvinex = Boot();
        Task<bool> sent = velvinex.SubmitReport("friend-1", new ReportReason("other", "Other", "rude name"), "de");
        Assert.True(EngineLoop.RunUntil(() => sent.IsCompleted, 150) && sent.Result);

        var report = Assert.Single(server.Reports);
        Assert.Equal(new[] { userId, "friend-1", "other", "rude name", "de" }, new[] { report.ReporterUserId, report.ReportedUserId, report.ReasonId, report.ReasonText, report.Language });
        Assert.False(velvinex.CanReport("friend-1"));
        Assert.True(velvinex.CanReport("friend-2"));
        Assert.False(Boot().CanReport("friend-1"));
    }

    [Fact]
    public void Start_FetchesTheBanTheServerHolds_AndSavesIt()
    {
        server.SetUserState(userId, "BANNED", "ban-1", 1900000000000, "other");
        var velvinex = Boot();
        Assert.True(EngineLoop.RunUntil(() => velvinex.GetUserState().IsBanned(), 150));
        Assert.Equal(1900000000000, velvinex.GetUserState().expireTimestamp);

        server.Stop();
        Assert.True(Boot().GetUserState().IsBanned());
    }

    [Fact]
    public void FailedStateFetch_IsRetriedAfter60SecondsThenAfter300()
    {
        server.Stop();
        var velvinex = Boot();
        Assert.True(EngineLoop.RunUntil(() => stateFailures == 1, 150));
        EngineLoop.Tick(55);
        Assert.False(EngineLoop.RunUntil(() => stateFailures > 1, 10));
        EngineLoop.Tick(5);
        Assert.True(EngineLoop.RunUntil(() => stateFailures == 2, 150));

        server.SetUserState(userId, "BANNED", "ban-1", null, "other");
        server.Start();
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
        server.Stop();
        velvinex.SetUserInformed();
        Assert.True(velvinex.GetUserState().IsClear());
        Assert.True(EngineLoop.RunUntil(() => informFailures == 1, 150));

        server.Start();
        Assert.True(Boot().GetUserState().IsClear());
        Assert.True(EngineLoop.RunUntil(() => server.GetUserState(userId).IsInformed, 150));
    }

    public override void Dispose()
    {
        Debug.Logged -= countFailures;
        base.Dispose();
        server.Dispose();
        Ctx.GetInstance().RemoveData(VelvinexServiceConsts.Context.NAME, VelvinexServiceConsts.Context.KEY__URL);
    }
}
