/*
 * Exception type for game errors; ComputerSideContext throws it when every production percentage
 * is zero.
 */
using System;

namespace LanvoRio.SmallTactics.Core
{
    public class SmallTacticsExeption : Exception
    {
        public SmallTacticsExeption()
        {
        }
        public SmallTacticsExeption(string message)
            : base(message)
        {
        }
    }
}
