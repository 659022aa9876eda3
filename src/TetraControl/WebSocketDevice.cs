using ALVOTO.ZENMERA.TetraConnector.TetraControl.Utils;
using Newtonsoft.Json;

namespace ALVOTO.ZENMERA.TetraConnector.TetraControl;

/// <summary>
/// The state of one radio, sent with type "radio". Mode and Volume default to -1 and RSSI to 99
/// until they are set.
/// </summary>
public class WebSocketDevice
{
	[JsonProperty("type")]
	public string Type => "radio";

	[JsonProperty("radioID")]
	public int RadioId { get; set; }

	[JsonProperty("radioName")]
	public string RadioName { get; set; }

	/// <summary>Gets or sets whether the device is enabled.</summary>
	[JsonProperty("active")]
	public int Active { get; set; }

	/// <summary>Gets or sets the mode of the device.</summary>
	[JsonProperty("mode")]
	public int Mode { get; set; } = -1;

	/// <summary>Gets or sets the RSSI value.</summary>
	[JsonProperty("RSSI")]
	public int RSSI { get; set; } = 99;

	/// <summary>Gets or sets the volume of the device.</summary>
	[JsonProperty("volume")]
	public int Volume { get; set; } = -1;

	[JsonProperty("vendor")]
	public string Vendor { get; set; }

	[JsonProperty("model")]
	public string Model { get; set; }

	[JsonProperty("serial")]
	public string SerialNumber { get; set; }

	[JsonProperty("swVersion")]
	public string SoftwareVersion { get; set; }

	/// <summary>Gets or sets the ISSI of the device.</summary>
	[JsonProperty("ISSI")]
	public string ISSI { get; set; }

	/// <summary>Gets or sets the OPTA of the device.</summary>
	[JsonProperty("OPTA")]
	public string OPTA { get; set; }

	/// <summary>Gets or sets the TEI of the device.</summary>
	[JsonProperty("TEI")]
	public string TEI { get; set; }

	/// <summary>Gets or sets the GSSI of the device.</summary>
	[JsonProperty("GSSI")]
	public string GSSI { get; set; }

	/// <summary>
	/// The JSON key is "GSSIname", while the property is GroupName.
	/// </summary>
	[JsonProperty("GSSIname")]
	public string GroupName { get; set; }

	[JsonProperty("cellID")]
	public int CellId { get; set; }

	[JsonProperty("cellName")]
	public string CellName { get; set; }

	/// <summary>
	/// The four enable flags serialize as JSON booleans, while Active is an int.
	/// </summary>
	[JsonProperty("enaLIP")]
	public bool EnableLIP { get; set; }

	[JsonProperty("enaSDSRC")]
	public bool EnableSDSRC { get; set; }

	[JsonProperty("enaHMD")]
	public bool EnableHMD { get; set; }

	[JsonProperty("enaCallOut")]
	public bool EnableCallOut { get; set; }

	/// <summary>
	/// The timestamp defaults to construction time in UTC; only the millisecond value Ts goes over
	/// the wire.
	/// </summary>
	[JsonIgnore]
	public DateTime Timestamp { get; set; } = DateTime.UtcNow;
	[JsonProperty("ts")]
	public long Ts
	{
		get => Timestamp.ToUnixMillis();
		// The setter counts from UnixEpoch, so a value read back is always UTC, whatever kind was
		// sent.
		set => Timestamp = DateTime.UnixEpoch.AddMilliseconds(value);
	}

	/// <summary>
	/// Colors are hex strings that default to black text on a white background.
	/// </summary>
	[JsonProperty("colForeground")]
	public string ForegroundColor { get; set; } = "#000000";

	[JsonProperty("colBackground")]
	public string BackgroundColor { get; set; } = "#FFFFFF";
}
