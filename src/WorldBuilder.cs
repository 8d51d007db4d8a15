/*
 * Builds a level from a hand-drawn tilemap. It clears the previous level and applies the chosen
 * world's background color, detail tilemap and background. It then scans every cell and spawns a
 * prefab for each tile name. Ground cells first go into a padded grid, then are spawned with their
 * four neighbours passed to NineTile. Spawned objects are registered with World and parented under
 * one WorldParent object, which the next build destroys. The scan also widens the camera bounds,
 * which are copied into the player's and enemies' minY and maxY.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

public class WorldBuilder : MonoBehaviour
{
    public Color world1Color;
    public Color world2Color;
    public Color world3Color;
    /// <summary>
    /// Holds one tilemap per level, indexed by level - 1. The detail tilemap and background arrays
    /// are indexed the same way.
    /// </summary>
    public Tilemap[] world1Tilemaps;
    public Tilemap[] world2Tilemaps;
    public Tilemap[] world3Tilemaps;

    public GameObject[] world1DetailTilemaps;
    public GameObject[] world2DetailTilemaps;
    public GameObject[] world3DetailTilemaps;

    public GameObject[] world1Backgrounds;
    public GameObject[] world2Backgrounds;
    public GameObject[] world3Backgrounds;

    public CameraFollow cameraFollow;
    public Camera camera;

    /// <summary>
    /// Parent of every object spawned by the current build. Destroying it removes the previous
    /// level.
    /// </summary>
    private GameObject worldParent;

    public Flag prefab_flag;
    public FlagPole prefab_flagPole;
    public Spike prefab_spike;
    public Gravity prefab_gravity;
    public SuperJump prefab_superJump;
    public SuperSpeed prefab_superSpeed;
    /// <summary>
    /// The themed prefab arrays are indexed by theme - 1.
    /// </summary>
    public Player[] prefabs_player;
    public Ground[] prefabs_ground;
    public Block[] prefabs_block;
    public Enemy[] prefabs_enemy;
    public MovingBlock[] prefabs_movingBlock;

    public World world;

    public void BuildWorld(int level, int theme)
    {
        Debug.Log("Building level: " + theme + "-" + level);
        if (worldParent != null)
        {
            GameObject.Destroy(worldParent);
        }
        worldParent = new GameObject();
        worldParent.transform.name = "WorldParent";

        // The registry is cleared before any new object registers, so cached queries start empty.
        world.Reset();
        // The bounds start at the origin and only grow, so they always include (0, 0).
        cameraFollow.min = new Vector2(0, 0);
        cameraFollow.max = new Vector2(0, 0);

        foreach (Tilemap tilemap in world1Tilemaps)
        {
            tilemap.gameObject.SetActive(false);
        }

        foreach (Tilemap tilemap in world2Tilemaps)
        {
            tilemap.gameObject.SetActive(false);
        }

        foreach (Tilemap tilemap in world3Tilemaps)
        {
            tilemap.gameObject.SetActive(false);
        }

        foreach (GameObject tilemap in world1DetailTilemaps)
        {
            tilemap.SetActive(false);
        }

        foreach (GameObject tilemap in world2DetailTilemaps)
        {
            tilemap.SetActive(false);
        }

        foreach (GameObject tilemap in world3DetailTilemaps)
        {
            tilemap.SetActive(false);
        }

        foreach (GameObject bg in world1Backgrounds)
        {
            bg.SetActive(false);
        }

        foreach (GameObject bg in world2Backgrounds)
        {
            bg.SetActive(false);
        }

        foreach (GameObject bg in world3Backgrounds)
        {
            bg.SetActive(false);
        }

        Tilemap[] tilemaps = null;
        // The tilemap set follows GameMaster's current world, while the prefabs follow the theme
        // argument. The world must be 1, 2 or 3 and the level at least 1, because both index these
        // arrays.
        switch (GameMaster.GetWorld())
        {
            case 1:
                tilemaps = world1Tilemaps;
                camera.backgroundColor = world1Color;
                world1DetailTilemaps[level - 1].SetActive(true);
                world1Backgrounds[level - 1].SetActive(true);
                break;
            case 2:
                tilemaps = world2Tilemaps;
                camera.backgroundColor = world2Color;
                world2DetailTilemaps[level - 1].SetActive(true);
                world2Backgrounds[level - 1].SetActive(true);
                break;
            case 3:
                tilemaps = world3Tilemaps;
                camera.backgroundColor = world3Color;
                world3DetailTilemaps[level - 1].SetActive(true);
                world3Backgrounds[level - 1].SetActive(true);
                break;
        }
        foreach (Tilemap tilemap in tilemaps)
        {
            tilemap.gameObject.SetActive(false);
        }
        // Only this level's map is switched on while it is read. It is hidden again at the end.
        tilemaps[level - 1].gameObject.SetActive(true);

        BoundsInt tilemapBounds = tilemaps[level - 1].cellBounds;
        // The grid has one empty cell of padding on every side, so neighbour lookups at the edges
        // stay in range. With xMin -2 and width 10 there are 12 columns, and cell x = -2 lands in
        // column 1.
        int[,] tileArray = new int[tilemapBounds.size.x + 2, tilemapBounds.size.y + 2];


        Player player = null;
        List<Enemy> enemies = new List<Enemy>();
        List<WorldObject> worldObjects = new List<WorldObject>();

        // The loops run to xMax and yMax inclusive. Cells without a tile return null and are
        // skipped.
        for (int x = tilemapBounds.xMin; x <= tilemapBounds.xMax; x++)
        {
            for (int y = tilemapBounds.yMin; y <= tilemapBounds.yMax; y++)
            {
                TileBase tilebase = tilemaps[level - 1].GetTile(new Vector3Int(x, y, 0));
                if (tilebase != null)
                {
                    // Tiles are matched by asset name. Ground is only recorded here and is spawned
                    // in the second pass.
                    if (tilebase.name.Equals("Ground"))
                    {
                        tileArray[x - tilemapBounds.xMin + 1, y - tilemapBounds.yMin + 1] = 1;
                    }
                    else if (tilebase.name.Equals("Luma"))
                    {
                        // Objects are placed at the cell centre, hence the +0.5 offsets.
                        player = Instantiate(prefabs_player[theme - 1], new Vector2(x + 0.5f, y + 0.5f), Quaternion.identity);
                        RegisterObject(player);
                        cameraFollow.player = player;
                    }
                    else if (tilebase.name.Equals("Flag"))
                    {
                        Flag flag = Instantiate(prefab_flag, new Vector2(x + 0.5f, y + 0.5f), Quaternion.identity);
                        RegisterObject(flag);
                    }
                    else if (tilebase.name.Equals("FlagPole"))
                    {
                        FlagPole flagPole = Instantiate(prefab_flagPole, new Vector2(x + 0.5f, y + 0.5f), Quaternion.identity);
                        RegisterObject(flagPole);
                    }
                    else if (tilebase.name.Equals("Spike"))
                    {
                        Spike spike = Instantiate(prefab_spike, new Vector2(x + 0.5f, y + 0.5f), Quaternion.identity);
                        // Spikes and super jump pads are also kept for the ceiling check further
                        // down.
                        worldObjects.Add(spike);
                        RegisterObject(spike);
                    }
                    else if (tilebase.name.Equals("Gravity"))
                    {
                        Gravity gravity = Instantiate(prefab_gravity, new Vector2(x + 0.5f, y + 0.5f), Quaternion.identity);
                        RegisterObject(gravity);
                    }
                    else if (tilebase.name.Equals("SuperSpeed"))
                    {
                        SuperSpeed superSpeed = Instantiate(prefab_superSpeed, new Vector2(x + 0.5f, y + 0.5f), Quaternion.identity);
                        RegisterObject(superSpeed);
                    }
                    else if (tilebase.name.Equals("SuperJump"))
                    {
                        SuperJump superJump = Instantiate(prefab_superJump, new Vector2(x + 0.5f, y + 0.5f), Quaternion.identity);
                        worldObjects.Add(superJump);
                        RegisterObject(superJump);
                    }
                    else if (tilebase.name.Equals("MovingBlock"))
                    {
                        MovingBlock movingBlock = Instantiate(prefabs_movingBlock[theme - 1], new Vector2(x + 0.5f, y + 0.5f), Quaternion.identity);
                        RegisterObject(movingBlock);
                    }
                    else if (tilebase.name.Equals("Enemy"))
                    {
                        Enemy enemy = Instantiate(prefabs_enemy[theme - 1], new Vector2(x + 0.5f, y + 0.5f), Quaternion.identity);
                        RegisterObject(enemy);
                        enemies.Add(enemy);
                    }
                    else if (tilebase.name.Equals("Block"))
                    {
                        Block block = Instantiate(prefabs_block[theme - 1], new Vector2(x + 0.5f, y + 0.5f), Quaternion.identity);
                        RegisterObject(block);
                    }

                    // Camera bounds: min moves to one past the lowest occupied cell, and max moves
                    // to the highest occupied cell. A tile at x = -3 sets min.x to -2, and a tile
                    // at x = 12 sets max.x to 12.
                    if (x + 1 < cameraFollow.min.x)
                    {
                        cameraFollow.min.x = x + 1;
                    }
                    if (y + 1 < cameraFollow.min.y)
                    {
                        cameraFollow.min.y = y + 1;
                    }
                    if (x > cameraFollow.max.x)
                    {
                        cameraFollow.max.x = x;
                    }
                    if (y > cameraFollow.max.y)
                    {
                        cameraFollow.max.y = y;
                    }
                }
            }
            // This block sits inside the column loop, so it runs after each column. The values
            // written after the last column are the ones that remain.
            if (player != null)
            {
                player.minY = cameraFollow.min.y;
                player.maxY = cameraFollow.max.y;
            }
            foreach (Enemy enemy in enemies)
            {
                enemy.minY = cameraFollow.min.y;
                enemy.maxY = cameraFollow.max.y;
            }

            foreach (WorldObject worldObject in worldObjects)
            {
                // Converts back to padded grid indices. With a zero collider offset, a tile at x
                // sits at x + 0.5, which gives x - xMin + 1, the same column the ground grid uses.
                int xLocation = Mathf.RoundToInt(worldObject.GetPosition().x - tilemapBounds.xMin + 0.5f);
                int yLocation = Mathf.RoundToInt(worldObject.GetPosition().y - tilemapBounds.yMin + 0.5f);

                // An empty cell below and ground above means the object hangs from a ceiling, so
                // its sprites are flipped vertically. Repeated calls only set flipY again.
                if (tileArray[xLocation, yLocation - 1] == 0 && tileArray[xLocation, yLocation + 1] == 1)
                {
                    worldObject.Flip();
                }
            }
        }

        // Second pass over the unpadded range, where [x + 1, y + 1] is the cell itself.
        for (int x = 0; x < tileArray.GetLength(0) - 2; x++)
        {
            for (int y = 0; y < tileArray.GetLength(1) - 2; y++)
            {
                if (tileArray[x + 1, y + 1] == 1)
                {
                    Ground ground = Instantiate(prefabs_ground[theme - 1], new Vector2(x + tilemapBounds.xMin + 0.5f, y + tilemapBounds.yMin + 0.5f), Quaternion.identity);
                    NineTile nineTile = ground.GetComponent<NineTile>();

                    // The neighbours are passed in the order left, up, right, down.
                    nineTile.Set(tileArray[x, y + 1] == 1, tileArray[x + 1, y + 2] == 1, tileArray[x + 2, y + 1] == 1, tileArray[x + 1, y] == 1);

                    // Only ground with at least one empty neighbour is registered. Fully enclosed
                    // cells are still drawn but stay out of World queries.
                    if (tileArray[x, y + 1] == 0 || tileArray[x + 1, y + 2] == 0 || tileArray[x + 2, y + 1] == 0 || tileArray[x + 1, y] == 0)
                    {
                        RegisterObject(ground);
                    }
                    else
                    {
                        ground.transform.SetParent(worldParent.transform);
                    }
                }
            }
        }

        // Every map of this world is hidden again, since the spawned objects now stand in for the
        // tiles.
        foreach (Tilemap tilemap in tilemaps)
        {
            tilemap.gameObject.SetActive(false);
        }
    }

    private void RegisterObject(WorldObject worldObject)
    {
        // Registers the object with World and puts it under WorldParent, so the next build removes
        // it.
        world.RegisterObject(worldObject);
        worldObject.transform.SetParent(worldParent.transform);
    }
}
