namespace ALVOTO.ZENMERA.TetraConnector.WELVENO;

internal static class ExceptionExtensions
{
	/// <summary>Gets the message of an exception.</summary>
	/// <param name="exception">The input exception.</param>
	/// <returns>The exception message. If the input <paramref name="exception"/> was null, an empty string is returned.</returns>
	public static string GetMessage(this Exception exception)
	{
		// Only the first inner level is used: the inner message wins over the outer one, and
		// deeper inner exceptions are ignored.
		return exception?.InnerException?.Message ?? exception?.Message ?? string.Empty;
	}

	/// <summary>Gets the message of an exception, including inner exceptions.</summary>
	/// <param name="exception">The input exception.</param>
	/// <returns>The exception message.</returns>
	public static string GetRecursiveMessage(this Exception exception)
	{
		if (exception is AggregateException aex)
		{
			// At most the first three inner exceptions are included, each expanded recursively,
			// and joined with single spaces.
			return aex.InnerExceptions.Take(3).Select(ex => ex.GetRecursiveMessage()).Aggregate((a, b) => $"{a} {b}");
		}

		if (exception.InnerException != null)
		{
			// The pointer sentence is dropped because the inner message is appended right after
			// it.
			return exception.Message.ReplaceEnd(" See the inner exception for details.", "") // Typically for TypeInitializationException or other high level exceptions.
				+ " " + exception.InnerException.GetRecursiveMessage();
		}

		return exception.Message;
	}
}
