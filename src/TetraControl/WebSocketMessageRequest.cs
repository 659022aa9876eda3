using Newtonsoft.Json;

namespace ALVOTO.ZENMERA.TetraConnector.TetraControl;

/// <summary>
/// An outgoing SDS request with type "sendsds".
/// </summary>
public class WebSocketMessageRequest
{
	[JsonProperty("type")]
	public string Type => "sendsds";

	/// <summary>Gets or sets the destination ISSI of the SDS.</summary>
	[JsonProperty("destSSI")]
	public string DestinationSSI { get; set; }

	/// <summary>Gets or sets the Protocol ID of the SDS.</summary>
	[JsonProperty("ProtocolID")]
	public int ProtocolId { get; set; }

	/// <summary>
	/// The JSON key is "text", while the property is named Message.
	/// </summary>
	[JsonProperty("text")]
	public string Message { get; set; }

	[JsonProperty("encrypt")]
	public bool Encrypt { get; set; }

	[JsonProperty("receipt")]
	public bool Receipt { get; set; }

	[JsonProperty("prio")]
	public int Priority { get; set; }

	/// <summary>
	/// The call-out fields default to incident 0 and priority 3, and RadioId defaults to 1.
	/// </summary>
	[JsonProperty("COvorfall")]
	public int CallOutIncident { get; set; } = 0;

	[JsonProperty("COprio")]
	public int CallOutPriority { get; set; } = 3;

	[JsonProperty("radioID")]
	public int RadioId { get; set; } = 1;
}
