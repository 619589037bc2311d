/*
 * A serializable row and column, flattened row-major: row 2, col 1 on a size-4 board is 9.
 */
using System;

namespace Data
{
    [Serializable]
    public class BoardPosition
    {
        public int row;
        public int col;

        public int ToArrayIndex(int boardSize)
        {
            return row * boardSize + col;
        }
    }
}
