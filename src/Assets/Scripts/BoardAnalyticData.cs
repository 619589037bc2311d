/*
 * Serializable per-game tallies of score, best tile, undo, remove and x2 uses and sharing. Reset
 * sets every field back to 0 or false.
 */
using System;

[Serializable]
public class BoardAnalyticData
{
    public int bestTile;
    public int totalScore;
    public int undoUsed;
    public int removeUsed;
    public int x2Used;
    public bool resultShared;

    public void Reset()
    {
        bestTile = 0;
        totalScore = 0;
        undoUsed = 0;
        removeUsed = 0;
        x2Used = 0;
        resultShared = false;
    }
}
