/*
 * Describes a call as a JSON object tagged "call" through Newtonsoft.Json. The start and end
 * DateTime values are kept out of the JSON and exposed instead as Unix-millisecond numbers by
 * TsStart and TsEnd.
 */
using ALVOTO.ZENMERA.TetraConnector.TetraControl.Utils;
using Newtonsoft.Json;

namespace ALVOTO.ZENMERA.TetraConnector.TetraControl;

public class WebSocketCall
{
	/// <summary>
	/// Getter-only, so deserializing ignores any incoming value and the tag stays constant.
	/// </summary>
	[JsonProperty("type")]
	public string Type => "call";

	[JsonProperty("ID")]
	public string Id { get; set; }

	[JsonProperty("destSSI")]
	public string DestinationSSI { get; set; }

	[JsonProperty("destName")]
	public string DestinationName { get; set; }

	[JsonProperty("srcSSI")]
	public string SourceSSI { get; set; }

	[JsonProperty("srcName")]
	public string SourceName { get; set; }

	[JsonProperty("srcOPTA")]
	public string SourceOPTA { get; set; }

	[JsonIgnore]
	public DateTime TimestampStart { get; set; }
	[JsonProperty("tsStart")]
	public long TsStart
	{
		get => TimestampStart.ToUnixMillis();
		// Reading 1500 yields UnixEpoch plus 1.5 seconds, so the restored value is UTC.
		set => TimestampStart = DateTime.UnixEpoch.AddMilliseconds(value);
	}

	[JsonIgnore]
	public DateTime? TimestampEnd { get; set; }
	[JsonProperty("tsEnd")]
	public long? TsEnd
	{
		get => TimestampEnd?.ToUnixMillis();
		// A null tsEnd clears TimestampEnd rather than setting the epoch, so a missing end stays
		// distinct from zero.
		set => TimestampEnd = value == null ? null : DateTime.UnixEpoch.AddMilliseconds(value.Value);
	}

	[JsonProperty("radioID")]
	public int RadioId { get; set; } = 1;

	[JsonProperty("radioName")]
	public string RadioName { get; set; }

	[JsonProperty("callType")]
	public int CallType { get; set; } = 1;

	[JsonProperty("priority")]
	public short Priority { get; set; } = 0;

	[JsonProperty("remark")]
	public string Remark { get; set; }
}
