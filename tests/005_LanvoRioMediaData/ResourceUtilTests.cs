/*
 * Registers a temporary folder as a FileSystem location of the default group and reads a four-byte
 * file back exactly through ResourceUtil.ReadAsBytes. A name not in the group ends in an
 * SEHException from native code.
 */
using System.IO;
using System.Runtime.InteropServices;
using LanvoRio.Media.Data;
using Mogre;
using Xunit;

[Collection("Mogre")]
public class ResourceUtilTests
{
    [Fact]
    public void ReadsResourceBytesFromGroupAndFailsForMissingName()
    {
        string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(dir);
        File.WriteAllBytes(Path.Combine(dir, "Data.bin"), new byte[] { 1, 2, 3, 250 });
        using (Root root = new Root())
        {
            ResourceGroupManager.Singleton.AddResourceLocation(dir, "FileSystem", ResourceGroupManager.DEFAULT_RESOURCE_GROUP_NAME);
            Assert.Equal(new byte[] { 1, 2, 3, 250 }, ResourceUtil.ReadAsBytes("Data.bin"));
            // This call uses the form that takes the group name explicitly.
            Assert.Throws<SEHException>(() => ResourceUtil.ReadAsBytes("Other.bin", ResourceGroupManager.DEFAULT_RESOURCE_GROUP_NAME));
        }
        Directory.Delete(dir, true);
    }
}
