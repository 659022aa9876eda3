using Microsoft.Extensions.Logging;

namespace ALVOTO.ZENMERA.TetraConnector.WELVENO;

internal static class TaskExtensions
{
	/// <summary>Executes the task and forgets the result as well as the exceptions (if no exception logger is given).</summary>
	/// <param name="task">The task to run "forgetfully".</param>
	/// <param name="logger">The logger to record exceptions.</param>
	public static async void Forget(this Task task, ILogger logger = null)
	{
		try
		{
			// The caller cannot await this, so exceptions are caught here. Without a logger they
			// are silently dropped.
			await task.ConfigureAwait(false);
		}
		catch (Exception ex)
		{
			// This logs the first inner message when one exists.
			logger?.LogError(ex, ex.GetMessage());
		}
	}
}
