/*
 * Connects WebSocket clients to /live.json on the in-process test server and checks the feed in
 * both directions. HTTP requests reach every connected client as sds and devupd messages, and
 * client messages raise the server's send and group events. Other tests check that text which is
 * not JSON leaves the connection open, how GetRemoteIpAddress ranks forwarding headers, and how
 * exception messages are joined.
 */
using System.Net;
using System.Net.WebSockets;
using System.Text;
using ALVOTO.ZENMERA.TetraConnector.TetraControl;
using ALVOTO.ZENMERA.TetraConnector.WELVENO;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;

namespace ALVOTO.ZENMERA.TetraConnector.Tests;

public class LiveFeedTests(WebApplicationFactory<Program> factory) : IClassFixture<WebApplicationFactory<Program>>
{
	private TetraControlServer Server => factory.Services.GetRequiredService<TetraControlServer>();

	/// <summary>
	/// AcceptAsync does not read the query string, so MaxAlter makes no difference to what this
	/// client receives.
	/// </summary>
	private Task<WebSocket> ConnectAsync() =>
		factory.Server.CreateWebSocketClient().ConnectAsync(new Uri(factory.Server.BaseAddress, "live.json?MaxAlter=0"), CancellationToken.None);

	/// <summary>
	/// Reads one frame of at most 4096 bytes and parses it, so each broadcast must fit in a single
	/// receive. The timeout turns a missing message into a failure instead of a hang.
	/// </summary>
	private static async Task<JObject> ReceiveAsync(WebSocket socket)
	{
		var buffer = new byte[4096];
		using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(10));
		var result = await socket.ReceiveAsync(buffer, timeout.Token);
		return JObject.Parse(Encoding.UTF8.GetString(buffer, 0, result.Count));
	}

	private static Task SendAsync(WebSocket socket, string text) =>
		socket.SendAsync(Encoding.UTF8.GetBytes(text), WebSocketMessageType.Text, true, CancellationToken.None);

	private async Task<T> NextEventAsync<T>(Action<EventHandler<T>> subscribe, Func<Task> action)
	{
		// RunContinuationsAsynchronously keeps the test's continuation off the thread that raises
		// the event.
		var arrived = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
		// The handler stays subscribed to the shared server afterwards, and TrySetResult lets it
		// see later events without throwing.
		subscribe((_, e) => arrived.TrySetResult(e));
		await action();
		// Receive raises the event on the server's receive loop, so this can finish after the send
		// itself has completed.
		return await arrived.Task.WaitAsync(TimeSpan.FromSeconds(10));
	}

	[Fact]
	public async Task HttpRequestsReachEveryClientOnTheFeed()
	{
		using var first = await ConnectAsync();
		using var second = await ConnectAsync();
		var client = factory.CreateClient();

		// Without gerid the broadcast carries radioID 1. Broadcast reaches only sockets registered
		// in _clients at that moment.
		await client.GetStringAsync("/API/SDS?ziel=1234567&text=Gr%FC%DFe");
		await client.GetStringAsync("/API/CONTROL?cmd=tgs&gerid=2&param1=4711");

		foreach (var socket in new[] { first, second })
		{
			// An SDS goes out on the feed with the keys type, destSSI, text and radioID, and a
			// device update with type, Index and GSSI.
			var sds = await ReceiveAsync(socket);
			Assert.Equal(("sds", "1234567", "Grüße", 1), ((string)sds["type"], (string)sds["destSSI"], (string)sds["text"], (int)sds["radioID"]));
			var update = await ReceiveAsync(socket);
			Assert.Equal(("devupd", 2, "4711"), ((string)update["type"], (int)update["Index"], (string)update["GSSI"]));
		}

		// A plain GET without a WebSocket upgrade gets 400 from AcceptAsync.
		Assert.Equal(HttpStatusCode.BadRequest, (await client.GetAsync("/live.json")).StatusCode);
	}

	[Fact]
	public async Task ClientSendsSdsAndGroupChange()
	{
		using var socket = await ConnectAsync();

		// Feed messages use the keys destSSI, radioID, receipt and prio; a sendsds message without
		// encrypt gives Encrypted false.
		var message = await NextEventAsync<SendMessageEventArgs>(handler => Server.SendMessageRequested += handler,
			() => SendAsync(socket, "{\"type\":\"sendsds\",\"destSSI\":\"777\",\"text\":\"Hallo\",\"radioID\":4,\"receipt\":true,\"prio\":2}"));
		// A control message names its radio in Index and its group in Param1.
		var request = await NextEventAsync<ChangeGroupEventArgs>(handler => Server.ChangeGroupRequested += handler,
			() => SendAsync(socket, "{\"type\":\"control\",\"cmd\":\"tgs\",\"Index\":2,\"Param1\":\"5000\"}"));

		Assert.Equal((4, "777", "Hallo", false, true, 2),
			(message.RadioId, message.DestinationId, message.Message, message.Encrypted, message.Confirmation, message.Priority));
		Assert.Equal((2, "5000"), (request.RadioId, request.GSSI));
		// The radios answer the SDS with a broadcast, so the sending client also receives it on
		// the feed.
		Assert.Equal("sds", (string)(await ReceiveAsync(socket))["type"]);
	}

	[Fact]
	public async Task MessageThatIsNotJsonLeavesTheConnectionWorking()
	{
		using var socket = await ConnectAsync();

		var message = await NextEventAsync<SendMessageEventArgs>(handler => Server.SendMessageRequested += handler, async () =>
		{
			// Receive logs the parse error and the loop keeps reading, so the sendsds that follows
			// still raises the event.
			await SendAsync(socket, "not json");
			await SendAsync(socket, "{\"type\":\"sendsds\",\"destSSI\":\"1\",\"text\":\"after\"}");
		});

		// A sendsds message without radioID still yields RadioId 1 here.
		Assert.Equal(("after", 1), (message.Message, message.RadioId));
	}

	[Fact]
	public void RemoteIpAddressFollowsTheHeaderOrder()
	{
		var context = new DefaultHttpContext();
		// An IPv4-mapped IPv6 address comes back as plain IPv4.
		context.Connection.RemoteIpAddress = IPAddress.Parse("::ffff:192.0.2.9");
		Assert.Equal(IPAddress.Parse("192.0.2.9"), context.GetRemoteIpAddress());

		// Each header added here outranks those before it: the first X-Forwarded-For entry beats
		// the connection address, X-Real-IP beats that, and Cf-Connecting-Ip beats all of them. A
		// header named in the call overrides them all.
		context.Request.Headers["X-Forwarded-For"] = "192.0.2.3, 192.0.2.4";
		Assert.Equal(IPAddress.Parse("192.0.2.3"), context.GetRemoteIpAddress());

		context.Request.Headers["X-Real-IP"] = "::ffff:192.0.2.2";
		Assert.Equal(IPAddress.Parse("192.0.2.2"), context.GetRemoteIpAddress());

		context.Request.Headers["Cf-Connecting-Ip"] = "192.0.2.1";
		Assert.Equal(IPAddress.Parse("192.0.2.1"), context.GetRemoteIpAddress());

		context.Request.Headers["X-Own"] = "192.0.2.5";
		Assert.Equal(IPAddress.Parse("192.0.2.5"), context.GetRemoteIpAddress("X-Own"));
	}

	[Fact]
	public void ExceptionMessagesTakeTheirInnerExceptions()
	{
		var inner = new InvalidOperationException("inner");
		var outer = new Exception("outer. See the inner exception for details.", inner);
		var aggregate = new AggregateException(outer, new Exception("second"), new Exception("third"), new Exception("fourth"));

		// GetMessage replaces an outer message that points to its inner exception with the inner
		// message. GetRecursiveMessage keeps the outer message's first sentence and appends the
		// inner messages, and for this aggregate the expected text stops after three of its four
		// inner exceptions.
		Assert.Equal("inner", outer.GetMessage());
		Assert.Equal("plain", new Exception("plain").GetMessage());
		Assert.Equal("outer. inner", outer.GetRecursiveMessage());
		Assert.Equal("outer. inner second third", aggregate.GetRecursiveMessage());
	}
}
