using UnityEngine;

[System.Serializable]
public class TileProp
{
    public int number;
    public TileType type; //Casual

    /// <summary>
    /// default
    /// </summary>
    public TileProp()
    {
        // -1 marks an empty tile. The type keeps its enum default.
        number = -1;
    }
    /// <summary>
    /// custom
    /// </summary>
    /// <param name="value"></param>
    /// <param name="type"></param>
    public TileProp(int value, TileType type)
    {
        this.number = value;
        this.type = type;
    }

    /// <summary>
    /// Copy
    /// </summary>
    /// <param name="other"></param>
    public TileProp(TileProp other)
    {
        this.number = other.number;
        this.type = other.type;
    }

    public void Reset()
    {
        // Returns the tile to the empty Number state.
        type = TileType.Number;
        number = -1;
    }

}
