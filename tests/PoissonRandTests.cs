/*
 * Checks that two PoissonRand instances built with the same arguments yield the same sequence of
 * draws.
 */
using LanvoRio.Math;
using Xunit;

public class PoissonRandTests
{
    [Fact]
    public void SeededDrawsRepeat()
    {
        PoissonRand a = new PoissonRand(3, 7), b = new PoissonRand(3, 7);
        for (int i = 0; i < 20; i++) Assert.Equal(a.NextDouble(), b.NextDouble());
    }
}
