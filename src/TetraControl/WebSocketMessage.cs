using ALVOTO.ZENMERA.TetraConnector.TetraControl.Utils;
using Newtonsoft.Json;

namespace ALVOTO.ZENMERA.TetraConnector.TetraControl;

/// <summary>
/// An SDS with type "sds". RadioId defaults to 1, and the timestamp to creation time in UTC.
/// </summary>
public class WebSocketMessage
{
	[JsonProperty("type")]
	public string Type => "sds";

	/// <summary>Gets or sets the destination ISSI of the SDS.</summary>
	[JsonProperty("destSSI")]
	public string DestinationSSI { get; set; }

	[JsonProperty("destName")]
	public string DestinationName { get; set; }

	/// <summary>Gets or sets the source ISSI of the SDS.</summary>
	[JsonProperty("srcSSI")]
	public string SourceSSI { get; set; }

	[JsonProperty("srcName")]
	public string SourceName { get; set; }

	/// <summary>Gets or sets the Protocol ID of the SDS.</summary>
	[JsonProperty("ProtocolID")]
	public int ProtocolId { get; set; }

	/// <summary>
	/// The text is sent as given.
	/// </summary>
	[JsonProperty("text")]
	public string Text { get; set; }

	[JsonProperty("radioID")]
	public int RadioId { get; set; } = 1;

	[JsonProperty("radioName")]
	public string RadioName { get; set; }

	[JsonProperty("remark")]
	public string Remark { get; set; }

	/// <summary>Gets or sets the timestamp of the SDS.</summary>
	[JsonIgnore]
	public DateTime Timestamp { get; set; } = DateTime.UtcNow;
	/// <summary>Tries to cast <see cref="Timestamp"/> to JavaScript ticks.</summary>
	[JsonProperty("ts")]
	public long Ts
	{
		get => Timestamp.ToUnixMillis();
		// The setter counts from UnixEpoch, so 1500 gives the epoch plus 1.5 seconds with Kind
		// Utc, whatever kind was originally sent.
		set => Timestamp = DateTime.UnixEpoch.AddMilliseconds(value);
	}
}
