/*
 * Shapes a control message tagged "control" for JSON, carrying a command name, an index, two
 * string parameters and one integer.
 */
using Newtonsoft.Json;

namespace ALVOTO.ZENMERA.TetraConnector.TetraControl;

public class WebSocketCommand
{
	[JsonProperty("type")]
	public string Type => "control";

	[JsonProperty("cmd")]
	public string Command { get; set; }

	[JsonProperty("Index")]
	public int Index { get; set; }

	[JsonProperty("Param1")]
	public string Param1 { get; set; }

	[JsonProperty("Param2")]
	public string Param2 { get; set; }

	[JsonProperty("Int1")]
	public int Int1 { get; set; }
}
