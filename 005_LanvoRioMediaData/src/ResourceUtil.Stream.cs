using System.IO;
using Mogre;

namespace LanvoRio.Media.Data
{
	public partial class ResourceUtil
	{
		/// <summary>
		/// Read the whole of a resource from its resource group into memory.
		/// </summary>
		/// <param name="resourceName">Resource name</param>
		/// <param name="groupName">Resource group name; an empty name means the default group</param>
		public static MemoryStream ReadAsMemoryStream(string resourceName, string groupName)
		{
			if (groupName.Length == 0)
			{
				groupName = ResourceGroupManager.DEFAULT_RESOURCE_GROUP_NAME;
			}

			DataStreamPtr stream = ResourceGroupManager.Singleton.OpenResource(resourceName, groupName);
			try
			{
				byte[] buffer = new byte[stream.Size];
				unsafe
				{
					fixed (byte* data = buffer)
					{
						stream.Read(data, (uint)buffer.Length);
					}
				}
				return new MemoryStream(buffer);
			}
			finally
			{
				stream.Close();
			}
		}
	}
}
