/*
 * Startup tests covering service wiring and startup labels, console command errors, the user id
 * kept across a restart, database flush rules, and timers that count down, notify listeners and
 * are saved.
 */
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Database;
using BrataRen.MergeDragons;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void Boot_StartsServicesAndShowsUserAndVersion_KeepingTheUserIdAcrossStarts()
    {
        var loader = GameHost.Boot();
        // The frames let the startup UI fill its labels.
        Frames(3);

        string userId = GGServices.GetUserService().GetUserID();
        Assert.False(string.IsNullOrEmpty(userId));
        Assert.Same(loader, GameLoader.Instance);
        Assert.Equal(userId, loader.GGStartupLoggingUI.UserIdLabel.text);
        Assert.Equal(Application.version, loader.GGStartupLoggingUI.VersionLabel.text);
        Assert.NotNull(GGServices.GetTimerService());
        Assert.False(GGServices.GetTimerService().isDirty);
        // The console returns usage text when arguments are missing and an unknown-command text
        // for names it does not know.
        Assert.Equal("SpawnMass needs its arguments: prefabSubstring", GameHost.Execute("SpawnMass"));
        Assert.Equal("Unknown command: Fly", GameHost.Execute("Fly"));

        EngineLoop.Quit();
        Restart();
        GameHost.Boot();
        Assert.Equal(userId, GGServices.GetUserService().GetUserID());
    }

    [Fact]
    public void Database_PersistsOnlyWhatWasFlushed()
    {
        GameHost.Boot();
        var db = GGServices.GetDB();
        // Only the value written with flush true reaches storage, so a fresh PersistencyService
        // sees "kept", not "lost", and falls back to the given default for "missing".
        db.SetInt("kept", 7, true);
        db.SetString("lost", "x", false);

        var reopened = new PersistencyService();
        Assert.Equal(7, reopened.GetInt("kept"));
        Assert.False(reopened.HasKey("lost"));
        Assert.Equal(5, reopened.GetInt("missing", 5));
    }

    [Fact]
    public void TimerService_CountsDownToExpiryAndTellsListeners()
    {
        GameHost.Boot();
        var timers = GGServices.GetTimerService();
        var status = EnumTimerStatus.STOPPED;
        timers.AddTimer(new TimerData("t", System.DateTime.UtcNow, 100));
        timers.AddListener("t", (id, duration, remaining, s) => status = s);
        Frames(1);
        Assert.Equal(EnumTimerStatus.STARTED, status);
        // The timer runs for 100 from now, and the range allows for time spent while frames run.
        Assert.InRange(timers.GetTimer("t").RemainingTime, 90, 100);

        // A delta of 200 moves the clock past the duration, so the listener hears EXPIRED and the
        // timer is saved under its ID.
        timers.RemoteLocalTimeDelta = 200;
        Frames(1);
        Assert.Equal(EnumTimerStatus.EXPIRED, status);
        Assert.Contains("\"ID\":\"t\"", GGServices.GetDB().GetString("md__timermanager"));
    }
}
