/*
 * Starts a file or program through the shell, so a document opens in its associated application;
 * the returned Process can be null when no new process is started.
 */
using System.Diagnostics;

namespace Fenvanex.Framework.Net.UI.WPF.Helpers;
public static class ProcessHelper
{
	public static Process? TryOpenFileViaProcess(string fileName, string? arguments = null, bool? errorDialog = null)
	{
		try
		{
			var startInfo = new ProcessStartInfo(fileName)
			{
				UseShellExecute = true
			};
			if (!string.IsNullOrWhiteSpace(arguments))
			{
				startInfo.Arguments = arguments;
			}
			if (errorDialog != null)
			{
				startInfo.ErrorDialog = errorDialog.Value;
			}
			return Process.Start(startInfo);
		}
		catch
		{
			throw;
		}
	}
}
