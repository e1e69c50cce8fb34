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
            // each side; the first row "a,b" is on top (y 20), repeated twice plus margins.
            var positionsA = Enumerable.Range(0, setA.NumBillboards).Select(i => setA.GetBillboard((uint)i).Position).ToList();
            var expected = new[] { -30, -10, 10, 30, 50 }.Select(x => new Vector3(x, 0, 0))
                .Concat(new[] { -40, -20, 0, 20, 40, 60 }.Select(x => new Vector3(x, 20, 0)));
            Assert.Equal(expected.OrderBy(v => v.y).ThenBy(v => v.x), positionsA.OrderBy(v => v.y).ThenBy(v => v.x));
            Assert.Equal(22, sets.Sum(s => s.NumBillboards));

            background.Terminate();
            Assert.Null(background.SceneNode);
            Assert.Null(node.Parent);
            Assert.Equal(0, node.NumAttachedObjects());
            Assert.False(sm.HasSceneNode("ScrollBackground"));
            Assert.All(sets, s => Assert.Equal(0, s.NumBillboards));
        }
        File.Delete(file);
    }
}
