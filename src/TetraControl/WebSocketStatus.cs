using ALVOTO.ZENMERA.TetraConnector.TetraControl.Utils;
using Newtonsoft.Json;

namespace ALVOTO.ZENMERA.TetraConnector.TetraControl;

/// <summary>
/// A status report with type "status". Status, StatusCode and StatusText are all strings.
/// </summary>
public class WebSocketStatus
{
	[JsonProperty("type")]
	public string Type => "status";

	[JsonProperty("status")]
	public string Status { get; set; }

	[JsonProperty("statusCode")]
	public string StatusCode { get; set; }

	/// <summary>Gets or sets the text repsentation of the status.</summary>
	[JsonProperty("statusText")]
	public string StatusText { get; set; }

	/// <summary>Gets or sets the destination ISSI of the status.</summary>
	[JsonProperty("destSSI")]
	public string DestinationSSI { get; set; }

	[JsonProperty("destName")]
	public string DestinationName { get; set; }

	/// <summary>Gets or sets the source ISSI of the status.</summary>
	[JsonProperty("srcSSI")]
	public string SourceSSI { get; set; }

	[JsonProperty("srcName")]
	public string SourceName { get; set; }

	/// <summary>
	/// The radio defaults to 1.
	/// </summary>
	[JsonProperty("radioID")]
	public int RadioId { get; set; } = 1;

	[JsonProperty("radioName")]
	public string RadioName { get; set; }

	[JsonProperty("remark")]
	public string Remark { get; set; }

	/// <summary>Gets or sets the timestamp of the status.</summary>
	[JsonIgnore]
	public DateTime Timestamp { get; set; } = DateTime.UtcNow;
	/// <summary>Tries to cast <see cref="Timestamp"/> to JavaScript ticks.</summary>
	[JsonProperty("ts")]
	public long Ts
	{
		get => Timestamp.ToUnixMillis();
		// The setter counts from UnixEpoch, so a value read back is UTC; 1000 gives the epoch plus
		// one second.
		set => Timestamp = DateTime.UnixEpoch.AddMilliseconds(value);
	}
}
