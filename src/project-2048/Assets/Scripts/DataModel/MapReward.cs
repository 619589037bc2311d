/*
 * Holds two serializable integers: a required tile number and a coin bonus.
 */
using System;

namespace Data
{
    [Serializable]
    public class MapReward
    {
        public int requiredTileNumber;
        public int coinBonus;
    }
}
