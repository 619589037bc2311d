/*
 * Serializable description of one map: its mode, board size (4 unless set), mode-specific options,
 * empty cells, starting tiles and rewards. The lists start empty, not null.
 */
using System;
using System.Collections.Generic;
using Data;

[Serializable]
public class MapSetting
{
    public string mapID;
    public string mapName;
    public GameMode gameMode;
    public int boardSize = 4;
    public bool isDailyChallenge;
    public bool disableAutoGenerate;
    public int painterValue;
    public bool generateZero;
    public int zeroRate;
    public List<BoardPosition> listEmpty = new List<BoardPosition>();
    public List<TileInit> listTileInit = new List<TileInit>();
    public List<MapReward> listReward = new List<MapReward>();
}
