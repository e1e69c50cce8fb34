/*
 * Routes log messages through one static event. Debug, Info, Warning, Error and Custom wrap the
 * text in LogData with levels 0 to 4 and raise OnLogReceived when it has subscribers.
 * ConsoleLogger and FileLogger are single-instance subscribers: the first instance built registers
 * its ReceiveLog handler. Destruct removes that handler and clears the instance so a new one can
 * be created. FileLogger also owns a StreamWriter, which Destruct flushes and closes.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace SyriTec
{
	public delegate void ReceiveLogHandler(LogData MessageData);

	public class LogData
	{
		private object		m_pSender;
		private string		m_sMessage;
		private int			m_eLevel;

		/// <summary>
		/// A null sender is replaced by this LogData, so SenderID then gives "LogData".
		/// </summary>
		public LogData( object sender, string sMessage, int eLevel )
		{
			m_pSender = sender;
			if(sender == null)
				m_pSender = this;

			m_sMessage = sMessage;
			m_eLevel = eLevel;
		}

		public string Message
		{
			get { return m_sMessage; }
		}

		public string SenderID
		{
			get { return m_pSender.GetType().Name; }
		}

		public object Sender
		{
			get { return m_pSender; }
		}

		/// <summary>
		/// Read anew on each access, so it gives the time of reading, not of logging.
		/// </summary>
		public DateTime Timestamp
		{
			get { return DateTime.Now; }
		}

		public int Level
		{
			get { return m_eLevel; }
		}
	}

	/** Static C# logging class */
	public class Log
	{
		public static void Debug( object pSender, string sMessage )
		{
			LogData d = new LogData( pSender, sMessage, 0 );
			if( OnLogReceived != null )
			{
				OnLogReceived(d);
			}
		}

		public static void Info( object pSender, string sMessage )
		{
			LogData d = new LogData( pSender, sMessage, 1 );
			if( OnLogReceived != null )
			{
				OnLogReceived(d);
			}
		}

		public static void Warning( object pSender, string sMessage )
		{
			LogData d = new LogData( pSender, sMessage, 2 );
			if (OnLogReceived != null)
			{
				OnLogReceived(d);
			}
		}

		public static void Error( object pSender, string sMessage )
		{
			LogData d = new LogData( pSender, sMessage, 3 );
			if( OnLogReceived != null )
			{
				OnLogReceived(d);
			}
		}

		public static void Custom(object pSender, string sMessage)
		{
			LogData d = new LogData(pSender, sMessage, 4);
			if (OnLogReceived != null)
			{
				OnLogReceived(d);
			}
		}

		public static event ReceiveLogHandler OnLogReceived;
	}

	/** Console logger */
	public partial class ConsoleLogger
	{
		private static ConsoleLogger m_pInstance = null;
		private static ReceiveLogHandler ms_pReceiveLogHandler = null;

		/// <summary>
		/// Does nothing while an instance exists; the constructor registers itself with Log, so the
		/// returned object need not be kept.
		/// </summary>
		public static void Create()
		{
			if (null == m_pInstance)
				new ConsoleLogger();
		}

		/// <summary>
		/// Checks only the static instance, so calling it on any ConsoleLogger detaches the
		/// registered handler.
		/// </summary>
		public void Destruct()
		{
			if (null != m_pInstance)
			{
				Log.OnLogReceived -= ms_pReceiveLogHandler;
				m_pInstance = null;
			}
		}

		/// <summary>
		/// An instance created while another is registered subscribes nothing and receives no
		/// messages.
		/// </summary>
		public ConsoleLogger()
		{
			if (null == m_pInstance)
			{
				m_pInstance = this;
				ms_pReceiveLogHandler = new ReceiveLogHandler(m_pInstance.ReceiveLog);
				Log.OnLogReceived += ms_pReceiveLogHandler;
			}
		}
	};

	/** File logger */
	public partial class FileLogger
	{
		private static FileLogger m_pInstance = null;
		private static ReceiveLogHandler ms_pReceiveLogHandler = null;
		private StreamWriter m_pWriter = null;
		private bool m_bIncludeTime = false;

		public static void Create(string sFile, [MarshalAs(UnmanagedType.U1)] bool bIncludeTime)
		{
			if (null == m_pInstance)
				new FileLogger(sFile, bIncludeTime);
		}

		private FileLogger()
		{
		}

		/// <summary>
		/// Only the first instance opens the file; StreamWriter(sFile) overwrites an existing file.
		/// </summary>
		public FileLogger(string sFile, [MarshalAs(UnmanagedType.U1)] bool bIncludeTime)
		{
			if (null == m_pInstance)
			{
				m_pWriter = new StreamWriter(sFile);
				m_bIncludeTime = bIncludeTime;

				m_pInstance = this;
				ms_pReceiveLogHandler = new ReceiveLogHandler(m_pInstance.ReceiveLog);
				Log.OnLogReceived += ms_pReceiveLogHandler;
			}
		}

		/// <summary>
		/// Flushes and closes this instance's writer if it has one, then detaches the shared
		/// handler and clears the instance.
		/// </summary>
		public void Destruct()
		{
			if (null != m_pInstance)
			{
				if (null != m_pWriter)
				{
					m_pWriter.Flush();
					m_pWriter.Close();
					m_pWriter = null;
				}

				Log.OnLogReceived -= ms_pReceiveLogHandler;
				m_pInstance = null;
			}
		}
	};
}
