// Replacement for the level-editor core's terrain texture set: the arrays RealGame hands to the level loader.
using UnityEngine;

namespace LE_LevelEditor.Core
{
    public class LE_TerrainTextureConfig : ScriptableObject
    {
        public Texture2D[] TERRAIN_TEXTURES = new Texture2D[0];
        public Vector2[] TERRAIN_TEXTURE_SIZES = new Vector2[0];
        public Vector2[] TERRAIN_TEXTURE_OFFSETS = new Vector2[0];
    }
}
