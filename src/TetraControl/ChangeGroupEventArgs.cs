/*
 * Carries an optional radio ID and a GSSI string as event data.
 */
namespace ALVOTO.ZENMERA.TetraConnector.TetraControl;

public class ChangeGroupEventArgs : EventArgs
{
	public int? RadioId { get; set; }
	public string GSSI { get; set; }
}
