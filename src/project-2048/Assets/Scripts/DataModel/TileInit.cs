/*
 * A starting tile: its type, number and board position.
 */
using System;

namespace Data
{
    [Serializable]
    public class TileInit
    {
        public TileType type;
        public int number;
        public BoardPosition index;
    }
}
