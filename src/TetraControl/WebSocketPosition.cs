using ALVOTO.ZENMERA.TetraConnector.TetraControl.Utils;
using Newtonsoft.Json;

namespace ALVOTO.ZENMERA.TetraConnector.TetraControl;

/// <summary>
/// A position report with type "pos"; altitude and fix quality travel with Lat and Lon.
/// </summary>
public class WebSocketPosition
{
	[JsonProperty("type")]
	public string Type => "pos";

	/// <summary>Gets or sets the source ISSI of the position.</summary>
	[JsonProperty("srcSSI")]
	public string SourceSSI { get; set; }

	[JsonProperty("srcName")]
	public string SourceName { get; set; }

	[JsonProperty("Lat")]
	public double Latitude { get; set; }

	[JsonProperty("Lon")]
	public double Longitude { get; set; }

	[JsonProperty("Alt")]
	public double Altitude { get; set; }

	/// <summary>
	/// The JSON key is "FixQual", while the property is Quality.
	/// </summary>
	[JsonProperty("FixQual")]
	public int Quality { get; set; }

	/// <summary>Gets or sets the timestamp of the position.</summary>
	[JsonIgnore]
	public DateTime Timestamp { get; set; } = DateTime.UtcNow;
	/// <summary>Tries to cast <see cref="Timestamp"/> to JavaScript ticks.</summary>
	[JsonProperty("ts")]
	public long Ts
	{
		get => Timestamp.ToUnixMillis();
		// Milliseconds from UnixEpoch; 2000 gives the epoch plus two seconds, always as UTC.
		set => Timestamp = DateTime.UnixEpoch.AddMilliseconds(value);
	}
}
