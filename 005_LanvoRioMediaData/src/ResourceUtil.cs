using System.IO;
using System.Reflection;
using log4net;
using LogManager = log4net.LogManager;
using Mogre;

namespace LanvoRio.Media.Data
{
	public partial class ResourceUtil
	{
		/// <summary>
		/// The logger is keyed by the declaring type, resolved through reflection.
		/// </summary>
		private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		#region [Methods] [Public]

		/// <summary>
		/// Read stream from specified resource.
		/// </summary>
		/// <param name="resourceName">Resource name</param>
		public static byte[] ReadAsBytes(string resourceName)
		{
			// Passing string.Empty selects the unnamed default group, so this overload is the
			// one-argument form of the group-aware version below.
			return ReadAsMemoryStream(resourceName, string.Empty).ToArray();
		}

		/// <summary>
		/// Read stream from specified resource and group name.
		/// </summary>
		/// <param name="resourceName">Resource name</param>
		/// <param name="groupName">Resource group name</param>
		public static byte[] ReadAsBytes(string resourceName, string groupName)
		{
			return ReadAsMemoryStream(resourceName, groupName).ToArray();
		}

		/// <summary>
		/// Read stream from specified resource.
		/// </summary>
		/// <param name="resourceName">Resource name</param>
		public static Stream ReadAsStream(string resourceName)
		{
			// The MemoryStream is returned directly as a Stream, so callers get a readable stream
			// without an extra copy, unlike ReadAsBytes.
			return ReadAsMemoryStream(resourceName, string.Empty);
		}

		/// <summary>
		/// Read stream from specified resource and group name.
		/// </summary>
		/// <param name="resourceName">Resource name</param>
		/// <param name="groupName">Resource group name</param>
		public static Stream ReadAsStream(string resourceName, string groupName)
		{
			return ReadAsMemoryStream(resourceName, groupName);
		}

		#endregion
	}
}
