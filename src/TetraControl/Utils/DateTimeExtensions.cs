namespace ALVOTO.ZENMERA.TetraConnector.TetraControl.Utils;

public static class DateTimeExtensions
{
	/// <summary>Gets the milliseconds since <see cref="DateTime.UnixEpoch"/> (JavaScript ticks).</summary>
	/// <param name="dateTime">The input time; a local time is converted to UTC first.</param>
	public static long ToUnixMillis(this DateTime dateTime)
	{
		var utc = dateTime.Kind == DateTimeKind.Local ? dateTime.ToUniversalTime() : dateTime;
		return (long)(utc - DateTime.UnixEpoch).TotalMilliseconds;
	}
}
