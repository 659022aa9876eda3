using ALVOTO.ZENMERA.TetraConnector.TetraControl.Utils;
using Newtonsoft.Json;

namespace ALVOTO.ZENMERA.TetraConnector.TetraControl;

/// <summary>
/// A per-ISSI summary of the last group, position and status, each with its own timestamp.
/// </summary>
public class WebSocketIssi
{
	[JsonProperty("type")]
	public string Type => "issi";

	/// <summary>Gets or sets the ISSI.</summary>
	[JsonProperty("ISSI")]
	public string ISSI { get; set; }

	[JsonProperty("name")]
	public string Name { get; set; }

	[JsonProperty("OPTA")]
	public string OPTA { get; set; }

	[JsonProperty("remark")]
	public string Remark { get; set; }

	[JsonProperty("favorites")]
	public string Favorites { get; set; }

	[JsonProperty("lGSSI")]
	public string LastGSSI { get; set; }

	[JsonProperty("lGSSIname")]
	public string LastGSSIName { get; set; }

	/// <summary>
	/// Unlike the other types, these timestamps have no UtcNow default, so an unset one is
	/// DateTime.MinValue.
	/// </summary>
	[JsonIgnore]
	public DateTime TimestampLastGSSI { get; set; }
	[JsonProperty("lGSSITS")]
	public long TsLastGSSI
	{
		get => TimestampLastGSSI.ToUnixMillis();
		// The setter counts from UnixEpoch; for example, 60000 gives the epoch plus one minute, in
		// UTC.
		set => TimestampLastGSSI = DateTime.UnixEpoch.AddMilliseconds(value);
	}

	/// <summary>
	/// Latitude and longitude are plain doubles, so they stay 0 when no position has been set.
	/// </summary>
	[JsonProperty("Lat")]
	public double Latitude { get; set; }

	[JsonProperty("Lon")]
	public double Longitude { get; set; }

	/// <summary>Gets or sets the timestamp of position receiving.</summary>
	[JsonIgnore]
	public DateTime TimestampPosition { get; set; }
	/// <summary>Tries to cast <see cref="TimestampPosition"/> to JavaScript ticks.</summary>
	[JsonProperty("posTS")]
	public long TsPosition
	{
		get => TimestampPosition.ToUnixMillis();
		set => TimestampPosition = DateTime.UnixEpoch.AddMilliseconds(value);
	}

	/// <summary>
	/// Status is a string here, not a number.
	/// </summary>
	[JsonProperty("status")]
	public string Status { get; set; }

	[JsonProperty("statusText")]
	public string StatusText { get; set; }

	/// <summary>Gets or sets the timestamp of the status receiving.</summary>
	[JsonIgnore]
	public DateTime TimestampStatus { get; set; }
	/// <summary>Tries to cast <see cref="TimestampStatus"/> to JavaScript ticks.</summary>
	[JsonProperty("statusTS")]
	public long TsStatus
	{
		get => TimestampStatus.ToUnixMillis();
		set => TimestampStatus = DateTime.UnixEpoch.AddMilliseconds(value);
	}
}
