namespace DRARITEC.Crafties.CharEditor
{
    /// <summary>
    /// A tile button's tile. The value is the index of the tile prefab in the tiles tool.
    /// </summary>
    public enum TileType
    {
        Tile0,
        Tile1,
        Tile2,
        Tile3,
        Tile4,
        Tile5
    }
}
