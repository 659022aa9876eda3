using System.Text;

namespace ALVOTO.ZENMERA.TetraConnector.TetraControl;

/// <summary>
/// The web server side of the TetraControl interface: hands the requests of its clients on as events.
/// </summary>
public class TetraControlServer
{
	/// <summary>Raised when a client asks to send an SDS.</summary>
	public event EventHandler<SendMessageEventArgs> SendMessageRequested;

	/// <summary>Raised when a client asks a radio to change its talk group.</summary>
	public event EventHandler<ChangeGroupEventArgs> ChangeGroupRequested;

	/// <summary>Gets the single-byte encoding of the %XX escapes that the clients send.</summary>
	public Encoding Encoding { get; } = Encoding.Latin1;

	public void SendMessage(SendMessageEventArgs message) => SendMessageRequested?.Invoke(this, message);

	public void ChangeGroup(ChangeGroupEventArgs request) => ChangeGroupRequested?.Invoke(this, request);
}
