/*
 * Checks that MaterialIDManager keeps a pair of materials as one key in either order, and that
 * several MaterialTypes names resolve to the same MaterialID object. It also checks that CEPair
 * keys match in a dictionary by their values.
 */
using System.Collections.Generic;
using IxmeRen;
using MogreNewt;
using Xunit;

public class MaterialIDManagerTests
{
    [Fact]
    public void APairOfMaterialsIsOneKeyInEitherOrder()
    {
        World world = new World();
        MaterialIDManager manager = new MaterialIDManager(world);
        MaterialID player = manager.AddNewID(MaterialTypes.Player);
        MaterialID laser = manager.AddNewID(MaterialTypes.FireEnemy);

        // AddNewPair takes either type names or MaterialID objects. The swapped second call
        // returns the pair already stored. (player, player) was never added, so it is not found.
        MaterialPair pair = manager.AddNewPair(MaterialTypes.Player, MaterialTypes.FireEnemy);
        Assert.Same(pair, manager.AddNewPair(laser, player));
        Assert.True(manager.ContainsMaterialPair(laser, player));
        Assert.False(manager.ContainsMaterialPair(player, player));

        // A separately built CEPair with equal members finds the stored entry, while (2, "a")
        // misses.
        Dictionary<CEPair<float, string>, int> ordered = new Dictionary<CEPair<float, string>, int>();
        ordered[new CEPair<float, string>(1, "a")] = 1;
        Assert.True(ordered.ContainsKey(new CEPair<float, string>(1, "a")));
        Assert.False(ordered.ContainsKey(new CEPair<float, string>(2, "a")));
    }

    [Fact]
    public void NamesOfOneMaterialShareItsGroup()
    {
        MaterialIDManager manager = new MaterialIDManager(new World());
        // GetMaterialID is called on a fresh manager with no AddNewID. FireNew, DamageBoss and
        // Projectile still return one object, and FireNew and FireEnemy stay apart.
        Assert.Same(manager.GetMaterialID(MaterialTypes.FireNew), manager.GetMaterialID(MaterialTypes.DamageBoss));
        Assert.Same(manager.GetMaterialID(MaterialTypes.FireNew), manager.GetMaterialID(MaterialTypes.Projectile));
        Assert.Same(manager.GetMaterialID(MaterialTypes.Boss), manager.GetMaterialID(MaterialTypes.Bullet));
        Assert.Same(manager.GetMaterialID(MaterialTypes.Player), manager.GetMaterialID(MaterialTypes.PLAYER));
        Assert.Same(manager.GetMaterialID(MaterialTypes.Basic), manager.GetMaterialID(MaterialTypes.TurnOnCollide));
        Assert.NotSame(manager.GetMaterialID(MaterialTypes.FireNew), manager.GetMaterialID(MaterialTypes.FireEnemy));
    }
}
