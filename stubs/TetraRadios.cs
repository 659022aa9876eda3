// Stand-in for the TETRA radios that the connector drives: a device, not rebuilt here; it logs each request that reaches it and reports it on the live feed.
using ALVOTO.ZENMERA.TetraConnector.TetraControl;
using Microsoft.Extensions.Logging;

namespace ALVOTO.ZENMERA.TetraConnector.Radio;

public class TetraRadios(ILogger logger, TetraControlServer server)
{
	public void SendMessage(SendMessageEventArgs message)
	{
		logger.LogInformation("Radio {Radio} sends SDS to {Destination}: {Text} (flash {Flash}, encrypted {Encrypted}, priority {Priority}, receipt {Receipt})",
			message.RadioId, message.DestinationId, message.Message, message.Flash, message.Encrypted, message.Priority, message.Confirmation);
		server.Broadcast(new WebSocketMessage { DestinationSSI = message.DestinationId, Text = message.Message, RadioId = message.RadioId ?? 1 });
	}

	public void ChangeGroup(ChangeGroupEventArgs request)
	{
		logger.LogInformation("Radio {Radio} changes to group {Group}", request.RadioId, request.GSSI);
		server.Broadcast(new WebSocketDeviceUpdate { Index = request.RadioId ?? 1, GSSI = request.GSSI });
	}
}
