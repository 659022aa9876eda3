/*
 * Holds an optional radio ID, destination ID and encryption flag, without an EventArgs base.
 */
namespace ALVOTO.ZENMERA.TetraConnector.TetraControl;

public class RequestLocationEventArgs
{
	public int? RadioId { get; set; }
	public string DestinationId { get; set; }
	public bool Encrypted { get; set; }
}
