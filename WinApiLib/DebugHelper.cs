using System;

namespace WinApiLib
{
	/// <summary>
	/// DebugHelper class - for collecting of information about exceptions
	/// </summary>
	public class DebugHelper
	{
		public static void WriteDetails(Exception e)
		{
			System.Diagnostics.Trace.WriteLine(GetDetails(e));
		}

		/// <summary>
		/// Return details info about exception
		/// </summary>
		/// <param name="e"></param>
		/// <returns></returns>
		public static string GetDetails(Exception e)
		{
			// A null e throws NullReferenceException; a null HelpLink, Source or StackTrace is
			// written as empty text.
			string strDetails = "Error:" + e.Message + "\n";
			strDetails += "\nHelpLink --- " + e.HelpLink + "\n";
			strDetails += "\nSource --- " + e.Source + "\n";
			strDetails += "\nStackTrace --- " + e.StackTrace + "\n";
			// TargetSite is null when the method that threw cannot be found, so it is checked
			// before ToString.
			strDetails += "\nTargetSite --- " + (e.TargetSite != null ? e.TargetSite.ToString() : "") + "\n";
			return strDetails;
		}

	}
}
