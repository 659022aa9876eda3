/*
 * Bundles an outgoing message's text and send options with an optional radio ID.
 */
namespace ALVOTO.ZENMERA.TetraConnector.TetraControl;

public class SendMessageEventArgs : EventArgs
{
	/// <summary>
	/// Null leaves the radio unspecified; this class picks no default.
	/// </summary>
	public int? RadioId { get; set; }
	public string DestinationId { get; set; }
	public bool Flash { get; set; }
	public bool Encrypted { get; set; }
	public int Priority { get; set; }
	public string Message { get; set; }
	public bool Confirmation { get; set; }
}
