/*
 * Declares two callback types, each taking a Production as its only argument.
 */
namespace LanvoRio.SmallTactics.GameObject.Production
{
    public delegate void ProductionProceedHandler(Production production);

    public delegate void RolloutHandler(Production production);
}
