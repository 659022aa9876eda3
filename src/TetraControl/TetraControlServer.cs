using System.Collections.Concurrent;
using System.Net.WebSockets;
using System.Text;
using ALVOTO.ZENMERA.TetraConnector.WELVENO;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ALVOTO.ZENMERA.TetraConnector.TetraControl;

/// <summary>
/// The web server side of the TetraControl interface: hands the requests of its clients on as events
/// and serves the live feed.
/// </summary>
public class TetraControlServer
{
	private readonly ILogger _logger;

	/// <summary>The connected live feed clients, each with the lock that keeps its sends apart.</summary>
	private readonly ConcurrentDictionary<WebSocket, SemaphoreSlim> _clients = new();

	public TetraControlServer(ILogger logger)
	{
		_logger = logger;
	}

	/// <summary>Raised when a client asks to send an SDS.</summary>
	public event EventHandler<SendMessageEventArgs> SendMessageRequested;

	/// <summary>Raised when a client asks a radio to change its talk group.</summary>
	public event EventHandler<ChangeGroupEventArgs> ChangeGroupRequested;

	/// <summary>Gets the single-byte encoding of the %XX escapes that the clients send.</summary>
	public Encoding Encoding { get; } = Encoding.Latin1;

	public void SendMessage(SendMessageEventArgs message) => SendMessageRequested?.Invoke(this, message);

	public void ChangeGroup(ChangeGroupEventArgs request) => ChangeGroupRequested?.Invoke(this, request);

	/// <summary>Sends one WebSocket* message to every live feed client, without waiting for the sends.</summary>
	public void Broadcast(object message)
	{
		var data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(message));

		foreach (var (socket, sending) in _clients)
		{
			OneAtATimeAsync(sending, () => socket.SendAsync(data, WebSocketMessageType.Text, true, CancellationToken.None)).Forget(_logger);
		}
	}

	/// <summary>Serves one live feed client until it closes.</summary>
	public async Task AcceptAsync(HttpContext context)
	{
		if (!context.WebSockets.IsWebSocketRequest)
		{
			context.Response.StatusCode = StatusCodes.Status400BadRequest;
			return;
		}

		using var socket = await context.WebSockets.AcceptWebSocketAsync();
		var address = context.GetRemoteIpAddress();
		var sending = new SemaphoreSlim(1, 1);
		_clients[socket] = sending;
		_logger.LogInformation("TETRAcontrol client {Address} connected", address);

		try
		{
			var buffer = new byte[4096];
			using var received = new MemoryStream();

			while (true)
			{
				var result = await socket.ReceiveAsync(buffer, context.RequestAborted);

				if (result.MessageType == WebSocketMessageType.Close)
				{
					_clients.TryRemove(socket, out _);
					await OneAtATimeAsync(sending, () => socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, context.RequestAborted));
					break;
				}

				received.Write(buffer, 0, result.Count);

				if (result.EndOfMessage)
				{
					Receive(Encoding.UTF8.GetString(received.ToArray()));
					received.SetLength(0);
				}
			}
		}
		finally
		{
			_clients.TryRemove(socket, out _);
			_logger.LogInformation("TETRAcontrol client {Address} disconnected", address);
		}
	}

	/// <summary>Sends on a WebSocket once its previous send is done: a WebSocket takes one send at a time.</summary>
	private static async Task OneAtATimeAsync(SemaphoreSlim sending, Func<Task> send)
	{
		await sending.WaitAsync();

		try
		{
			await send();
		}
		finally
		{
			sending.Release();
		}
	}

	private void Receive(string text)
	{
		try
		{
			var message = JObject.Parse(text);

			switch (message.Value<string>("type"))
			{
				case "sendsds":
					var request = message.ToObject<WebSocketMessageRequest>();
					SendMessage(new SendMessageEventArgs
					{
						RadioId = request.RadioId,
						DestinationId = request.DestinationSSI,
						Message = request.Message,
						Encrypted = request.Encrypt,
						Confirmation = request.Receipt,
						Priority = request.Priority
					});
					break;

				case "control":
					var command = message.ToObject<WebSocketCommand>();
					if (command.Command == "tgs")
					{
						ChangeGroup(new ChangeGroupEventArgs { RadioId = command.Index, GSSI = command.Param1 });
					}
					break;
			}
		}
		catch (JsonException ex)
		{
			_logger.LogWarning("TETRAcontrol received a message that is not JSON: {Error}", ex.GetRecursiveMessage());
		}
	}
}
