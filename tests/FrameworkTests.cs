/*
 * Tests framework pieces without the game UI: the Context store and its builder, the static
 * EventDispatcher, the error repository with its exception helper, log categories with filter
 * rules, API error parsing and log strings, and the header-carrying HTTP adapter. The adapter is
 * tested against a local HttpListener. Each test sets up what it uses, such as destroying the
 * Context singleton first or listening on a random port.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using BrataRen.Framework.Context;
using BrataRen.Framework.Core;
using BrataRen.Framework.Core.EventSystem;
using BrataRen.Framework.Http;
using BrataRen.Framework.Logger;
using BrataRen.Framework.Wrappers;
using UnityEngine;
using Xunit;

public class FrameworkTests : GameTest
{
    [Fact]
    public void Context_KeepsExistingValuesUnlessUpdatingAndOnlyInCreatedContexts()
    {
        Context.Destroy();
        // Within the builder the second PutData of a does not replace the first, so a stays 1, and
        // b is removed before EndContext.
        ContextBuilder.Create().BeginContext("ctx/test").PutData("a", 1).PutData("a", 2).PutData("b", "x").RemoveData("b").EndContext();
        var context = Context.GetInstance();
        Assert.Equal(1, context.GetData("ctx/test", "a"));
        // Passing true as the last argument replaces the existing value, giving 3.
        context.PutData("ctx/test", "a", 3, true);
        Assert.Equal(3, context.GetData("ctx/test", "a"));
        Assert.False(context.ContainsData("ctx/test", "b"));
        // Putting data into a context never created does nothing: no context appears and reading
        // gives null.
        context.PutData("ctx/none", "a", 1);
        Assert.False(context.HasContext("ctx/none"));
        Assert.Null(context.GetData("ctx/none", "a"));

        // Beginning an existing context again keeps its data, while CreateContext with true
        // recreates it empty.
        ContextBuilder.Create().BeginContext("ctx/test");
        Assert.Equal(3, context.GetData("ctx/test", "a"));
        context.CreateContext("ctx/test", true);
        Assert.False(context.ContainsData("ctx/test", "a"));
    }

    [Fact]
    public void EventDispatcher_OnceListenersFireOnceAndRemovalWorksByRefAndByCallback()
    {
        var calls = new List<string>();
        EventDispatcher.EventDispatchAction persistent = (type, payload) => calls.Add("persistent:" + payload["n"]);
        EventDispatcher.EventDispatchAction other = (type, payload) => calls.Add("other");
        EventDispatcher.AddEventListener("evt", persistent);
        EventDispatcher.AddEventListener("evt", persistent, true);
        string otherRef = EventDispatcher.AddEventListener("evt", other);

        EventDispatcher.DispatchEvent("evt", new Dictionary<string, object> { { "n", 1 } });
        EventDispatcher.RemoveEventListener("evt", otherRef);
        EventDispatcher.DispatchEvent("evt", new Dictionary<string, object> { { "n", 2 } });

        // persistent was added plain and again with true. Both fired on the first dispatch and
        // only the plain one on the second, so true gives a one-time listener. other, removed by
        // the reference AddEventListener returned, fired only on the first.
        Assert.Equal(new[] { "other", "persistent:1", "persistent:1", "persistent:2" }, calls);
        EventDispatcher.RemoveEventListener("evt", persistent);
        Assert.Equal(0, EventDispatcher.EventListenerCountByType("evt"));
        // Removing by callback drops the last persistent listener, and an empty event type gets a
        // null reference instead of being added.
        Assert.Null(EventDispatcher.AddEventListener("", persistent));
    }

    [Fact]
    public void ErrorRepository_FormatsRegisteredCodesAndRefusesBadOrRepeatedOnes()
    {
        GGErrorRepository.RegisterError(424242, "Cannot load {0}");
        var e = GGExceptionHelper.CreateException(424242, typeof(FrameworkTests), new[] { "save" });
        Assert.Equal(424242, e.ErrorCode);
        // The {0} is filled from the argument array. The message puts the code in brackets first
        // and the source type name last.
        Assert.Equal("[424242] Cannot load save [source:FrameworkTests]", e.Message);
        // An unregistered code gives the message_not_defined text.
        Assert.Equal("[7] [message_not_defined]", GGExceptionHelper.CreateErrorMessage(7, typeof(FrameworkTests)));

        // Registering a code twice, code 0 or an empty dictionary each throws GGException. The
        // repeated code carries ERROR_REPOSITORY_CANNOT_REGISTER.
        var repeated = Assert.Throws<GGException>(() => GGErrorRepository.RegisterError(424242, "again"));
        Assert.Equal(GGErrorRepository.ERROR_REPOSITORY_CANNOT_REGISTER, repeated.ErrorCode);
        Assert.Throws<GGException>(() => GGErrorRepository.RegisterError(0, "zero"));
        Assert.Throws<GGException>(() => GGErrorRepository.RegisterError(new Dictionary<int, string>()));
    }

    [Fact]
    public void Logger_CategoriesTakeFilterRulesSetBeforeAndAfterTheyExist()
    {
        var lines = new List<string>();
        Action<string> collect = lines.Add;
        Debug.Logged += collect;
        try
        {
            // A rule for a category not yet created applies once it is created, hiding Info and
            // showing Critical. A rule set after the writer exists applies too, so Off hides even
            // Critical.
            GGLogger.SetFilterRule("LateCategory=Critical");
            GGLogger.GetLogWriter("LateCategory").Info("hidden");
            GGLogger.GetLogWriter("LateCategory").Critical("shown");
            var early = GGLogger.GetLogWriter("EarlyCategory");
            early.Info("before");
            GGLogger.SetFilterRule("EarlyCategory=Off");
            early.Critical("after");
        }
        finally { Debug.Logged -= collect; }

        Assert.Contains(lines, l => l.Contains("[LateCategory] shown"));
        Assert.Contains(lines, l => l.Contains("[EarlyCategory] before"));
        Assert.DoesNotContain(lines, l => l.Contains("hidden") || l.Contains("after"));
    }

    [Fact]
    public void ApiUtils_ParsesErrorsAndWritesLogStrings()
    {
        // HttpError.None gives no error at all.
        Assert.Null(GGApiUtils.ParseErrorResponse("fine", HttpError.None, null));
        var parsed = GGApiUtils.ParseErrorResponse("bad", HttpError.Client, "{\"status\":\"error\",\"error_code\":42,\"error_message\":\"nope\"}");
        Assert.Equal(42, parsed.ErrorCode);
        Assert.Equal("nope", parsed.ErrorMessage);
        // A body that is not JSON gives code 10000 with the first argument as the message.
        var generic = GGApiUtils.ParseErrorResponse("raw text", HttpError.Timeout, "not json");
        Assert.Equal(10000, generic.ErrorCode);
        Assert.Equal("raw text", generic.ErrorMessage);

        // The call string holds the service, the method in angle brackets and the quoted action,
        // then tab-indented lines for URL, request data and SDK version.
        Assert.Equal("Calling EOS service <POST> \"get\" \n\t--EndpointURL: http://x\n\t--RequestData: {}\n\t--SDKVersion: 1",
            GGApiUtils.CreateCallLogString("EOS", "POST", "get", "http://x", "{}", "1"));
        // A null error payload leaves the ErrorPayload line empty at the very end.
        Assert.EndsWith("--HTTPError: Client\n\t--ErrorPayload: ", GGApiUtils.CreateResponseLogString("EOS", "get", "u", "r", HttpError.Client, null));
    }

    [Fact]
    public void HttpAdapterWithHeader_PostsWithHeadersAndReturnsTextAndResponseHeaders()
    {
        // Next gives a port from 20000 to 39999. The listener serves a single request on a
        // background task, echoing the X-Key header and the body and adding an X-Answer header.
        int port = new System.Random().Next(20000, 40000);
        using var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        var served = Task.Run(() =>
        {
            var ctx = listener.GetContext();
            string body = new System.IO.StreamReader(ctx.Request.InputStream).ReadToEnd();
            ctx.Response.Headers.Add("X-Answer", "yes");
            byte[] answer = Encoding.UTF8.GetBytes(ctx.Request.Headers["X-Key"] + ":" + body);
            ctx.Response.OutputStream.Write(answer, 0, answer.Length);
            ctx.Response.Close();
        });

        string text = null;
        // error starts as Client so the test can tell that the callback set it to None.
        HttpError error = HttpError.Client;
        Dictionary<string, string> headers = null;
        new HttpAdapterWithHeaderUnityImpl(new CoroutineContollerImpl()).Post("http://127.0.0.1:" + port + "/x", Encoding.UTF8.GetBytes("hello"),
            (t, e, bytes, payload, h) => { text = t; error = e; headers = h; }, true, new Dictionary<string, string> { { "X-Key", "k1" } });

        // The engine loop is stepped until the callback sets text. served.Wait then rethrows any
        // exception raised inside the listener task.
        Assert.True(EngineLoop.RunUntil(() => text != null, 300));
        served.Wait();
        Assert.Equal(HttpError.None, error);
        Assert.Equal("k1:hello", text);
        // The server sent X-Answer, and the returned headers are read under X-ANSWER.
        Assert.Equal("yes", headers["X-ANSWER"]);
    }
}
