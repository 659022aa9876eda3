/*
 * Drives the HTTP API in process and checks what reaches the TetraControlServer events: SDS
 * requests by query, form and JSON body, escape decoding, the encrypted default, bad and empty
 * requests, and group changes. It also checks the JSON name of a position timestamp. The factory
 * and its singleton server are shared by the class fixture, so each test subscribes only around
 * its own requests and unsubscribes in finally.
 */
using System.Net;
using System.Text;
using ALVOTO.ZENMERA.TetraConnector.TetraControl;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;

namespace ALVOTO.ZENMERA.TetraConnector.Tests;

public class HttpApiTests(WebApplicationFactory<Program> factory) : IClassFixture<WebApplicationFactory<Program>>
{
	/// <summary>
	/// This is the same singleton that Program.cs wires to the radios and the live feed.
	/// </summary>
	private TetraControlServer Server => factory.Services.GetRequiredService<TetraControlServer>();

	/// <summary>
	/// Sends the requests in order on one client, asserting that each answer body is "OK", and
	/// returns every SDS request that the server raised meanwhile.
	/// </summary>
	private async Task<List<SendMessageEventArgs>> SendAsync(params HttpRequestMessage[] requests)
	{
		var received = new List<SendMessageEventArgs>();
		EventHandler<SendMessageEventArgs> handler = (_, message) => received.Add(message);
		Server.SendMessageRequested += handler;
		try
		{
			var client = factory.CreateClient();
			foreach (var request in requests)
			{
				var response = await client.SendAsync(request);
				Assert.Equal("OK", await response.Content.ReadAsStringAsync());
			}
		}
		finally
		{
			// Without this, the handler would go on collecting events from later tests that share
			// this server.
			Server.SendMessageRequested -= handler;
		}

		return received;
	}

	[Fact]
	public async Task SdsArrivesByQueryFormAndJson()
	{
		var received = await SendAsync(
			new HttpRequestMessage(HttpMethod.Get, "/API/SDS?gerid=2&ziel=111&text=query&flash=1&best=1&prio=3"),
			new HttpRequestMessage(HttpMethod.Post, "/API/SDS")
			{
				Content = new FormUrlEncodedContent(new Dictionary<string, string> { ["gerid"] = "3", ["ziel"] = "222", ["text"] = "form" })
			},
			new HttpRequestMessage(HttpMethod.Post, "/API/SDS")
			{
				Content = new StringContent("{\"GerID\":\"4\",\"ZIEL\":\"333\",\"text\":\"json\"}", Encoding.UTF8, "application/json")
			});

		// The JSON keys GerID and ZIEL fill the same fields as the lowercase query and form names.
		Assert.Equal([(2, "111", "query"), (3, "222", "form"), (4, "333", "json")],
			received.Select(m => (m.RadioId, m.DestinationId, m.Message)));
		// flash=1 and best=1 set Flash and Confirmation, while the form request leaves both out
		// and gets false for each.
		Assert.True(received[0].Flash && received[0].Confirmation);
		Assert.Equal(3, received[0].Priority);
		Assert.False(received[1].Flash || received[1].Confirmation);
	}

	[Fact]
	public async Task SdsDecodesLeftoverEscapesAndIsEncryptedUnlessEncrIsZero()
	{
		var received = await SendAsync(
			new HttpRequestMessage(HttpMethod.Get, "/API/SDS?ziel=1&text=Gr%FC%DFe+%C3%A4"),
			new HttpRequestMessage(HttpMethod.Get, "/API/SDS?ziel=1&text=x&encr=0"));

		// The query mixes single-byte escapes (%FC, %DF) with a UTF-8 pair (%C3%A4), and all of
		// them must come out as the expected letters.
		Assert.Equal("Grüße ä", received[0].Message);
		// With no gerid, RadioId stays null, and the radios then report radio 1.
		Assert.Null(received[0].RadioId);
		// With no encr parameter the request is encrypted; encr=0 turns encryption off.
		Assert.True(received[0].Encrypted);
		Assert.False(received[1].Encrypted);
	}

	/// <summary>
	/// On every route, a GET with no query gets a 400 response, while a POST with an empty JSON
	/// body still answers OK.
	/// </summary>
	[Theory]
	[InlineData("SDS")]
	[InlineData("STATUS")]
	[InlineData("LIP")]
	[InlineData("CONTROL")]
	public async Task GetWithoutQueryIsBadRequestAndEmptyJsonPostIsOk(string route)
	{
		var client = factory.CreateClient();
		var response = await client.GetAsync("/API/" + route);
		var emptyJson = await client.PostAsync("/API/" + route, new StringContent("", Encoding.UTF8, "application/json"));

		Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
		Assert.Equal("OK", await emptyJson.Content.ReadAsStringAsync());
	}

	[Fact]
	public async Task ControlTgsChangesGroupAndOtherCommandsAreIgnored()
	{
		var received = new List<ChangeGroupEventArgs>();
		EventHandler<ChangeGroupEventArgs> handler = (_, request) => received.Add(request);
		Server.ChangeGroupRequested += handler;
		try
		{
			var client = factory.CreateClient();
			// Only cmd=tgs raises ChangeGroupRequested. The other command still answers OK but
			// raises nothing, so exactly one request is collected.
			Assert.Equal("OK", await client.GetStringAsync("/API/CONTROL?cmd=tgs&gerid=2&param1=4711"));
			Assert.Equal("OK", await client.GetStringAsync("/API/CONTROL?cmd=other&gerid=3&param1=1"));
		}
		finally
		{
			Server.ChangeGroupRequested -= handler;
		}

		var request = Assert.Single(received);
		Assert.Equal(2, request.RadioId);
		Assert.Equal("4711", request.GSSI);
	}

	[Fact]
	public async Task StatusAndLipAnswerOk()
	{
		var client = factory.CreateClient();

		Assert.Equal("OK", await client.GetStringAsync("/API/STATUS?gerid=2&status=5"));
		Assert.Equal("OK", await client.GetStringAsync("/API/LIP?gerid=2&ziel=5"));
	}

	[Fact]
	public void TimestampRoundTripsThroughJson()
	{
		// TsPosition counts milliseconds since the Unix epoch and is written as posTS, so 1500
		// reads back as a DateTime 1.5 seconds past the epoch.
		var json = JsonConvert.SerializeObject(new WebSocketIssi { TsPosition = 1500 });
		var issi = JsonConvert.DeserializeObject<WebSocketIssi>(json);

		Assert.Contains("\"posTS\":1500", json);
		Assert.Equal(DateTime.UnixEpoch.AddMilliseconds(1500), issi.TimestampPosition);
	}
}
