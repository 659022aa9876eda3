// Stand-in for the TETRA radios that the connector drives: a device, not rebuilt here; it logs each request that reaches it.
using ALVOTO.ZENMERA.TetraConnector.TetraControl;
using Microsoft.Extensions.Logging;

namespace ALVOTO.ZENMERA.TetraConnector.Radio;

public class TetraRadios(ILogger logger)
{
	public void SendMessage(SendMessageEventArgs message) =>
		logger.LogInformation("Radio {Radio} sends SDS to {Destination}: {Text} (flash {Flash}, encrypted {Encrypted}, priority {Priority}, receipt {Receipt})",
			message.RadioId, message.DestinationId, message.Message, message.Flash, message.Encrypted, message.Priority, message.Confirmation);

	public void ChangeGroup(ChangeGroupEventArgs request) =>
		logger.LogInformation("Radio {Radio} changes to group {Group}", request.RadioId, request.GSSI);
}
