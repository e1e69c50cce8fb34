/*
 * Formats each log entry as one line. ConsoleLogger always adds the time, while FileLogger adds it
 * only when m_bIncludeTime is set and flushes after every line.
 */
using System;

namespace SyriTec
{
	public partial class ConsoleLogger
	{
		private static readonly string[] ms_sLevels = { "Debug", "Info", "Warning", "Error", "Custom" };

		// "[time] Level SenderID: Message", the time only when asked for.
		internal static string Format( LogData pData, bool bIncludeTime )
		{
			// Levels 0 to 4 get names, so 1 is Info; any other level prints as its number.
			string sLevel = pData.Level >= 0 && pData.Level < ms_sLevels.Length ? ms_sLevels[pData.Level] : pData.Level.ToString();
			string sTime = bIncludeTime ? "[" + pData.Timestamp.ToString( "yyyy-MM-dd HH:mm:ss" ) + "] " : "";
			return sTime + sLevel + " " + pData.SenderID + ": " + pData.Message;
		}

		private void ReceiveLog( LogData pData )
		{
			Console.WriteLine( Format( pData, true ) );
		}
	}

	public partial class FileLogger
	{
		private void ReceiveLog( LogData pData )
		{
			m_pWriter.WriteLine( ConsoleLogger.Format( pData, m_bIncludeTime ) );
			m_pWriter.Flush();
		}
	}
}
