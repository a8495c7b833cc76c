namespace GarneRa.Tilemap
{
    /// <summary>
    /// Tile measures in world units. Tiles are placed by their centre, half a tile in from their
    /// grid corner.
    /// </summary>
    public static class Tilemap
    {
        public const float TILE_SIZE_UNIT_X = 1.0f;
        public const float TILE_SIZE_UNIT_Y = 1.0f;
        public const float HALF_TILE_SIZE_UNIT_X = TILE_SIZE_UNIT_X / 2;
        public const float HALF_TILE_SIZE_UNIT_Y = TILE_SIZE_UNIT_Y / 2;
    }
}
