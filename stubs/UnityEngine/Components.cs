// A stand-in for the Unity engine, which can't run here: camera, sprites, sound, UI and tilemaps,
// with only the members that the game calls. Art is blank and sound is a printed line.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Component
    {
        public Color backgroundColor;
    }

    public class Renderer : Component
    {
        public Bounds bounds;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public bool flipY;
    }

    /** A blank placeholder: only its name. */
    public class Sprite : Object
    {
    }

    /** A clip that only has a name. */
    public class AudioClip : Object
    {
    }

    /** No sound device here: a clip played prints its name with the pitch and volume. */
    public class AudioSource : Component
    {
        public float pitch = 1f;
        public float volume = 1f;

        public void PlayOneShot(AudioClip clip)
        {
            Console.WriteLine(FormattableString.Invariant($"sound {clip.name} pitch {pitch:F2} volume {volume:F2}"));
        }
    }
}

namespace UnityEngine.UI
{
    public class Button : Component
    {
        public bool interactable = true;

        /** What the host calls on a click. */
        public Action onClick;
    }

    public class Image : Component
    {
        public Color color = new Color(1f, 1f, 1f);
    }
}

namespace UnityEngine.Tilemaps
{
    public class TileBase : Object
    {
    }

    public class Tilemap : Component
    {
        private Dictionary<(int x, int y), TileBase> tiles = new Dictionary<(int x, int y), TileBase>();

        /** The bounds of the cells that hold a tile. */
        public BoundsInt cellBounds
        {
            get
            {
                if (tiles.Count == 0)
                {
                    return new BoundsInt();
                }
                Vector3Int min = new Vector3Int(tiles.Keys.Min(cell => cell.x), tiles.Keys.Min(cell => cell.y), 0);
                return new BoundsInt(min, new Vector3Int(tiles.Keys.Max(cell => cell.x) + 1 - min.x, tiles.Keys.Max(cell => cell.y) + 1 - min.y, 1));
            }
        }

        public TileBase GetTile(Vector3Int position)
        {
            tiles.TryGetValue((position.x, position.y), out TileBase tile);
            return tile;
        }

        public void SetTile(Vector3Int position, TileBase tile)
        {
            // A null tile is stored and still counts in cellBounds here; Unity's SetTile with null
            // removes the tile.
            tiles[(position.x, position.y)] = tile;
        }
    }
}
