using System.Collections.Generic;
using System.IO;
using System.Linq;
using LanvoRio.Media.Visual;
using Mogre;
using Xunit;

[Collection("Mogre")]
public class BackgroundTests
{
    const string Settings =
        "<ScrollBackgroundSettings>" +
        "<MapChipList chipWidth='10' chipHeight='20'>" +
        "<MapChip id='a' materialName='MatA'/><MapChip id='b' materialName='MatB'/>" +
        "</MapChipList>" +
        "<MapChipTable><MapChipRow repeatCount='2'>a,b</MapChipRow><MapChipRow>b,a</MapChipRow></MapChipTable>" +
        "</ScrollBackgroundSettings>";

    [Fact]
    public void LoadBuildsTiledBillboardsAndTerminateRemovesThem()
    {
        string file = Path.GetTempFileName();
        File.WriteAllText(file, Settings);
        using (Root root = new Root())
        {
            MaterialManager.Singleton.Create("MatA", ResourceGroupManager.DEFAULT_RESOURCE_GROUP_NAME);
            MaterialManager.Singleton.Create("MatB", ResourceGroupManager.DEFAULT_RESOURCE_GROUP_NAME);
            SceneManager sm = root.CreateSceneManager(SceneType.ST_GENERIC);
            Background background = new Background();

            Assert.True(background.Load(file, sm.RootSceneNode));
            Assert.Equal(20f, background.BackgroundWidth);
            Assert.Equal(40f, background.BackgroundHeight);
            SceneNode node = background.SceneNode;
            Assert.Same(sm.RootSceneNode, node.ParentSceneNode);
            var sets = Enumerable.Range(0, node.NumAttachedObjects()).Select(i => (BillboardSet)node.GetAttachedObject((ushort)i)).ToList();
            BillboardSet setA = sets.Single(s => s.MaterialName == "MatA");
            // The last XML row "b,a" is the bottom row (y 0), laid out once plus 4 margin chips
            // each side (MatA at x -30..50); the first row "a,b" is on top (y 20), repeated twice
            // plus margins (MatA at x -40..60). The bounds reach 20 (the 10x20 chip's larger side)
            // beyond the chips.
            Assert.Equal(new Vector3(-60, -20, -20), setA.BoundingBox.Minimum);
            Assert.Equal(new Vector3(80, 40, 20), setA.BoundingBox.Maximum);

            background.Terminate();
            Assert.Null(background.SceneNode);
            Assert.Null(node.Parent);
            Assert.Equal(0, node.NumAttachedObjects());
            Assert.False(sm.HasSceneNode("ScrollBackground"));
            Assert.All(sets, s => Assert.Equal(Vector3.ZERO, s.BoundingBox.Size));
        }
        File.Delete(file);
    }
}
