/*
 * Represents a per-device update tagged "devupd" for Newtonsoft.Json. Several numeric fields start
 * at fixed defaults (-1, 5, 99), which are serialized as they are unless a caller overwrites them.
 */
using Newtonsoft.Json;

namespace ALVOTO.ZENMERA.TetraConnector.TetraControl;

public class WebSocketDeviceUpdate
{
	[JsonProperty("type")]
	public string Type => "devupd";

	[JsonProperty("Index")]
	public int Index { get; set; } = -1;

	[JsonProperty("CallActive")]
	public bool CallActive { get; set; }

	[JsonProperty("CallStatus")]
	public int CallStatus { get; set; } = 5;

	[JsonProperty("GSSI")]
	public string GSSI { get; set; }

	[JsonProperty("Mode")]
	public int Mode { get; set; } = -1;

	[JsonProperty("RSSI")]
	public int RSSI { get; set; } = 99;

	[JsonProperty("Volume")]
	public int Volume { get; set; } = -1;

	[JsonProperty("CID")]
	public string CID { get; set; }

	[JsonProperty("ScanStatusIST")]
	public int ScanStatusIST { get; set; } = -1;

	/// <summary>
	/// Starts as an empty collection rather than null, so it serializes as an empty JSON array.
	/// </summary>
	[JsonProperty("ScanGroupColl")]
	public IReadOnlyCollection<object> ScanGroupCollection { get; set; } = [];
}
