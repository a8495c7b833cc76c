using UnityEngine;

namespace GarneRa.Tilemap
{
    /// <summary>
    /// Hands out tile sprites by name. Atlas sprites are named "atlas_index", which is how
    /// Tile.SetSprite asks for them.
    /// </summary>
    public class SpriteManager : Singleton<SpriteManager>
    {
        public Sprite[] Sprites;

        /// <summary>
        /// The sprite with that name, or null when there is none.
        /// </summary>
        public Sprite GetSprite(string _name)
        {
            foreach (var sprite in Sprites)
            {
                if (sprite.name == _name)
                {
                    return sprite;
                }
            }

            return null;
        }
    }
}
