/*
 * Checks single rules directly: progress unlocking in GameMaster, the World's registry queries,
 * DynamicWorldObject stepping against Ground and Block boxes, and NineTile's piece choice. Place
 * builds each object from a fresh prefab with a square ColliderBox, instantiates it at a point and
 * registers it, so a World holds only what a case adds after Host.Restart.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using TYPE = WorldObject.WORLD_OBJECT_TYPE;

public class RuleTests
{
    /// <summary>
    /// Counts its collision callbacks; Step calls the protected FixedUpdate so a case advances one
    /// step at a time.
    /// </summary>
    private class Body : DynamicWorldObject
    {
        public int grounds;
        public int walls;

        public override TYPE GetWorldObjectType()
        {
            return TYPE.ENEMY;
        }

        protected override void TriggerGroundCollision()
        {
            grounds++;
        }

        protected override void TriggerWallCollision()
        {
            walls++;
        }

        public void Step()
        {
            FixedUpdate();
        }
    }

    private static T Place<T>(World world, float x, float y, float size) where T : WorldObject, new()
    {
        GameObject prefab = new GameObject();
        prefab.AddComponent<ColliderBox>().size = new Vector2(size, size);
        Host.Prefab(prefab);
        // The clone, not the prefab, is registered and returned, centred on (x, y).
        T placed = Object.Instantiate(prefab.AddComponent<T>(), new Vector2(x, y), Quaternion.identity);
        world.RegisterObject(placed);
        return placed;
    }

    [Fact]
    public void UnlockNextGoesToTheNextLevelThenTheNextWorldAndNoFurther()
    {
        Session.New();
        Session.Open();
        GameMaster.SetWorld(1);
        GameMaster.SetLevel(7);
        // Finishing 1-7 unlocks 2-1; finishing 1-3 afterwards leaves that, and finishing 3-7
        // unlocks nothing further.
        GameMaster.UnlockNext();
        Assert.Equal((2, 1), (GameMaster.GetUnlockedWorld(), GameMaster.GetUnlockedLevel()));
        GameMaster.SetLevel(3);
        GameMaster.UnlockNext();
        Assert.Equal((2, 1), (GameMaster.GetUnlockedWorld(), GameMaster.GetUnlockedLevel()));
        GameMaster.SetWorld(3);
        GameMaster.SetLevel(6);
        GameMaster.UnlockNext();
        GameMaster.SetLevel(7);
        GameMaster.UnlockNext();
        Assert.Equal((3, 7), (GameMaster.GetUnlockedWorld(), GameMaster.GetUnlockedLevel()));
    }

    [Fact]
    public void WorldFindsByTypesCachesAndDeRegistersFromEveryList()
    {
        Host.Restart();
        World world = new GameObject().AddComponent<World>();
        Spike spike = Place<Spike>(world, 0f, 0f, 1f);
        Flag flag = Place<Flag>(world, 1f, 0f, 1f);
        FlagPole pole = Place<FlagPole>(world, 2f, 0f, 1f);

        var flags = world.getWorldObjectsOfType(new[] { TYPE.FLAG, TYPE.FLAG_POLE });
        Assert.Equal(new WorldObject[] { flag, pole }, flags);
        // The same types given as a List return the very same list object, so results are cached
        // by the types' contents.
        Assert.Same(flags, world.getWorldObjectsOfType(new[] { TYPE.FLAG, TYPE.FLAG_POLE }.ToList()));
        Assert.Equal(new WorldObject[] { spike }, world.getWorldObjectsOfType(new[] { TYPE.SPIKE }));

        world.DeRegisterObject(flag);
        // De-registering also removes the flag from the cached list already handed out.
        Assert.Equal(new WorldObject[] { pole }, flags);
        Assert.Empty(world.getWorldObjectsOfType(new[] { TYPE.FLAG }));
        Assert.Single(world.getWorldObjectsOfType(new[] { TYPE.SPIKE }));
    }

    [Fact]
    public void StepLandsFlushRunsOnFlatGroundAndStopsAtWalls()
    {
        Host.Restart();
        World world = new GameObject().AddComponent<World>();
        // Falls 0.02 faster each step; the body starts 2 units above the floor top at y 1.0.
        world.gravity = 0.02f;
        for (int x = 0; x < 6; x++)
        {
            Place<Ground>(world, x + 0.5f, 0.5f, 1f);
        }
        // A wall spanning x 5 to 6 on the floor, and a block spanning x 4 to 5 one row higher,
        // hanging over the run.
        Block wall = Place<Block>(world, 5.5f, 1.5f, 1f);
        Place<Block>(world, 4.5f, 2.5f, 1f);
        Body body = Place<Body>(world, 0.5f, 3f, 0.8f);
        body.xVelocity = 0.05f;

        body.Step();
        Assert.True(body.GetPosition().y < 3f);
        for (int step = 0; step < 40; step++)
        {
            body.Step();
        }
        // Flush at 1.0 plus half of 0.8; landing zeroes the vertical speed and calls the ground
        // callback but not the wall one.
        Assert.Equal(1.4f, body.GetPosition().y, 4);
        Assert.Equal(0f, body.yVelocity);
        Assert.True(body.grounds > 0);
        Assert.Equal(0, body.walls);

        for (int step = 0; step < 60; step++)
        {
            body.Step();
        }
        // 101 steps at 0.05 would pass 5.5, but it stops at the wall face 5.0 less 0.4; it touches
        // without overlapping until the check is widened by 0.01 in x.
        Assert.Equal(4.6f, body.GetPosition().x, 4);
        Assert.True(body.walls > 0);
        Assert.False(body.IsColliding(wall));
        Assert.True(body.IsColliding(wall, 0.01f, 0f));

        int grounds = body.grounds;
        // 0.3 up from 1.4 would reach 1.7, but the block's underside at 2.0 stops it at 1.6,
        // zeroing the speed without counting a ground hit.
        body.yVelocity = 0.3f;
        body.Step();
        Assert.Equal(1.6f, body.GetPosition().y, 4);
        Assert.Equal(0f, body.yVelocity);
        Assert.Equal(grounds, body.grounds);
    }

    [Theory]
    [InlineData(false, false, true, true, "top-left")]
    [InlineData(true, false, true, true, "top")]
    [InlineData(true, true, true, true, "centre")]
    [InlineData(true, true, false, true, "right")]
    [InlineData(true, true, false, false, "bottom-right")]
    public void NineTileShowsThePieceForItsNeighbours(bool left, bool up, bool right, bool down, string piece)
    {
        GameObject tile = new GameObject();
        tile.AddComponent<SpriteRenderer>();
        NineTile nineTile = tile.AddComponent<NineTile>();
        nineTile.sprites = new[] { "top-left", "top", "top-right", "left", "centre", "right", "bottom-left", "bottom", "bottom-right" }.Select(name => new Sprite { name = name }).ToArray();
        // The arguments say which sides have neighbours; each missing side picks that edge or
        // corner piece, and all four present give centre.
        nineTile.Set(left, up, right, down);
        Assert.Equal(piece, tile.GetComponent<SpriteRenderer>().sprite.name);
    }
}
