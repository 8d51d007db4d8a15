/*
 * Drives the whole game through Session: each case writes level rows (top row first, one character
 * per one-unit cell), opens the program, then clicks buttons, presses or releases the jump key and
 * steps frames. It checks the status line Run returns, the printed output, scene objects and saved
 * values. Cell centres sit at half-units, so a runner resting on the floor row stands at y 1.4,
 * 0.4 above the floor top. The cases share static state (saved-values path, console writer,
 * scene), so each begins with Session.New or Session.Play and none run in parallel.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlayTests
{
    /// <summary>
    /// Single throws unless exactly one button has this name, so a missing or doubled level button
    /// fails the case.
    /// </summary>
    private static Button ButtonNamed(string name)
    {
        return Object.FindObjectsOfType<Button>().Single(button => button.name == name);
    }

    [Fact]
    public void HomeOpensFirstWithOneGameMasterAndItsPanels()
    {
        Session.New();
        Session.Open();
        // With an empty saved-values file the progress reads 1-1; the frame rate is checked after
        // this one frame.
        Assert.Equal("scene Home | panels HomePanel | progress 1-1", Session.Run("frames 1"));
        Assert.Equal(60, Application.targetFrameRate);
        Assert.Contains("panels AboutPanel |", Session.Run("click About"));
        // While the About panel is open Play cannot be reached, so Run prints a no-button message
        // instead of changing scene.
        Session.Run("click Play");
        Assert.Contains("no button Play in view", Session.Output);
        Assert.Contains("panels HomePanel |", Session.Run("click Close"));
        Assert.StartsWith("scene LevelSelect", Session.Run("click Play"));
        Assert.StartsWith("scene Home", Session.Run("click Back"));
        // After coming back to Home exactly one GameMaster exists.
        Assert.Single(Object.FindObjectsOfType<GameMaster>());
    }

    [Fact]
    public void LevelSelectGreysAndLocksTheLevelsPastTheSavedProgress()
    {
        Session.New();
        // Written before Open, so the program starts with progress 2-3.
        File.WriteAllLines(PlayerPrefs.path, new[] { "unlockedWorld=2", "unlockedLevel=3" });
        Session.Open();
        Session.Run("click Play");
        Button[] locked = Object.FindObjectsOfType<Button>().Where(button => !button.interactable).ToArray();
        // Seven levels a world: progress 2-3 leaves the rest of world 2 and all of world 3 locked,
        // while world 1 stays open.
        Assert.Equal(new[] { "2-4", "2-5", "2-6", "2-7", "3-1", "3-2", "3-3", "3-4", "3-5", "3-6", "3-7" }, locked.Select(button => button.name));
        Assert.All(locked, button => Assert.Equal(0.5f, button.GetComponent<Image>().color.g));
        // Clicking a locked level stays on LevelSelect and prints a message instead.
        Assert.StartsWith("scene LevelSelect", Session.Run("click 2-4"));
        Assert.Contains("2-4 is locked", Session.Output);
        Assert.StartsWith("scene Game", Session.Run("click 2-3"));
        Assert.Equal((2, 3), (GameMaster.GetWorld(), GameMaster.GetLevel()));
    }

    [Fact]
    public void TheTilemapIsBuiltIntoObjects()
    {
        string[] rows = { "#########", "#J.....^#", "#.L.G.F.#", "##.S.PMEB", "#########", "#########" };
        Session.Play(rows);
        string look = Example.Look();
        foreach (string row in rows)
        {
            // Look redraws the built objects as rows; each must come back unchanged, except that J
            // is expected as j and the ^ under the top wall as v.
            Assert.Contains(row.Replace('J', 'j').Replace('^', 'v'), look);
        }
        World world = Session.Find<World>();
        Ground[] grounds = Object.FindObjectsOfType<Ground>();
        // One Ground object in the scene is not among those the World registers as GROUND.
        Assert.Equal(grounds.Length - 1, world.getWorldObjectsOfType(new[] { WorldObject.WORLD_OBJECT_TYPE.GROUND }).Count);
        // In six rows the top-left cell's centre is (0.5, 5.5); with no neighbour left or above,
        // its piece is top-left.
        Assert.Equal("top-left", grounds.Single(g => g.GetPosition().x == 0.5f && g.GetPosition().y == 5.5f).GetComponent<SpriteRenderer>().sprite.name);

        WorldBuilder builder = Session.Find<WorldBuilder>();
        // Level 1-1 is in world 1, so world 1's colour, first detail tilemap and first background
        // are used and the second ones stay off.
        Assert.Equal(builder.world1Color, Session.Find<Camera>().backgroundColor);
        Assert.True(builder.world1DetailTilemaps[0].activeSelf && builder.world1Backgrounds[0].activeSelf);
        Assert.False(builder.world1DetailTilemaps[1].activeSelf || builder.world1Backgrounds[1].activeSelf);
        // Camera bounds run to the last column and row index: 9 columns give max x 8, 6 rows give
        // max y 5.
        Assert.Equal((0f, 0f, 8f, 5f), (builder.cameraFollow.min.x, builder.cameraFollow.min.y, builder.cameraFollow.max.x, builder.cameraFollow.max.y));
        Assert.Equal((0f, 5f), (Session.Runner.minY, Session.Runner.maxY));
    }

    [Fact]
    public void TheRunnerLandsRunsAndTurnsAtAWallFollowedByTheCamera()
    {
        Session.Play("#.......#", "#L......#", "#########");
        Transform layer = Session.Find<SimpleInfiniteParallax>().layerSprite.transform;
        Session.Run("frames 30");
        float layerX = layer.position.x;
        // After 30 frames the runner has landed flush at 1.4 and runs right at 0.1 a frame.
        Assert.Equal(1.4f, Session.Runner.GetPosition().y, 4);
        Assert.Equal(0.1f, Session.Runner.xVelocity);
        Assert.True(Session.Runner.GetPosition().x > 3f);

        // By frame 120 it has reached the right wall and turned to -0.1, still on the floor; the
        // camera tracks its x and the parallax layer has moved.
        Session.Run("frames 90");
        Assert.Equal(-0.1f, Session.Runner.xVelocity);
        Assert.Equal(1.4f, Session.Runner.GetPosition().y, 4);
        Assert.Equal(Session.Runner.GetPosition().x, Session.Find<Camera>().transform.position.x);
        Assert.NotEqual(layerX, layer.position.x);
    }

    [Fact]
    public void AJumpIsHigherHeldCountsPressedEarlyAndLeavesAWall()
    {
        Session.Play("#.............#", "#L............#", "###############");
        // A one-frame press after landing is a tap; the next press stays down for the whole climb
        // and must rise over a unit higher.
        Session.Run("frames 10", "press", "frames 1", "release");
        float tap = Session.MaxHeight(60);
        Session.Run("press");
        float held = Session.MaxHeight(60);
        Assert.True(tap > 3.4f);
        Assert.True(held > tap + 1f);

        // The runner starts 2.5 units above the floor: a press at frame 8, still in the air, gives
        // a jump after landing, but a press at frame 0 gives none within 30 frames.
        string[] drop = { "#.......#", "#L......#", "#.......#", "#.......#", "#########" };
        Session.Play(drop);
        Session.Run("frames 8", "press");
        Assert.True(Session.MaxHeight(60) > 3f);
        Session.Play(drop);
        Session.Run("press", "frames 30");
        Assert.True(Session.MaxHeight(30) < 1.5f);

        // The runner at x 7.5 meets the right wall at x 10 and stops flush at 9.6; jumping from
        // there sends it left at -0.1 while rising.
        Session.Play("#.........#", "#.........#", "#.........#", "#......L..#", "###########");
        Session.Run("frames 5", "press", "frames 1", "release", "frames 24");
        Assert.Equal(9.6f, Session.Runner.GetPosition().x, 4);
        Assert.Equal(0f, Session.Runner.xVelocity);
        float y = Session.Runner.GetPosition().y;
        Session.Run("press", "frames 10", "release");
        Assert.Equal(-0.1f, Session.Runner.xVelocity);
        Assert.True(Session.Runner.GetPosition().y > y && Session.Runner.GetPosition().x < 9f);
    }

    [Fact]
    public void PadsJumpHigherRunFasterAndSwitchGravity()
    {
        // J under the runner's path is a pad: a tap over it rises above 4.5 and plays a jump at
        // volume 0.80, unlike the plain jump's 0.50.
        Session.Play("#.........#", "#L........#", "##J########");
        Session.Run("frames 8", "press", "frames 1", "release");
        Assert.True(Session.MaxHeight(60) > 4.5f);
        Assert.Matches(@"sound jump pitch (0\.9\d|1\.[01]\d|1\.20) volume 0\.80", Session.Output);

        Session.Play("#L...........#", "##S###########");
        // S in the floor lifts the speed to a peak of 0.3 within 20 frames; 60 frames later it is
        // back to 0.1.
        Assert.Equal(0.3f, Enumerable.Range(0, 20).Max(frame => { Session.Run("frames 1"); return Session.Runner.xVelocity; }), 4);
        Session.Run("frames 60");
        Assert.Equal(0.1f, Session.Runner.xVelocity, 4);

        // G on the runner's row sets gravity to -1 and it rests under the ceiling at 3.6, the
        // ceiling's 4.0 less 0.4; the upper G sets gravity back and it lands at 1.4.
        Session.Play("##############", "#......G.....#", "#............#", "#L.G.........#", "##############");
        Assert.Contains("gravity -1", Session.Run("frames 45"));
        Assert.Equal(3.6f, Session.Runner.GetPosition().y, 4);
        Assert.Contains("sound gravity pitch", Session.Output);
        Assert.Contains("gravity 1", Session.Run("frames 60"));
        Assert.Equal(1.4f, Session.Runner.GetPosition().y, 4);
    }

    [Fact]
    public void ASpikeKillsAndTheLevelIsBuiltAgainWithGravityReset()
    {
        Session.Play("##########", "#.....^..#", "#........#", "#L.G.....#", "##########");
        // The G flips gravity so the runner rises into the ^ above; the loop fails if it is not
        // dead within 200 frames.
        for (int frame = 0; !Session.Runner.death; frame++)
        {
            Assert.True(frame < 200);
            Session.Run("frames 1");
        }
        // Death stops scaled time and plays the death sound.
        Assert.Equal(0f, Time.timeScale);
        Assert.Contains("sound death pitch", Session.Output);
        Vector2 at = Session.Runner.GetPosition();
        Session.Run("frames 20");
        Assert.Equal(1f, Time.timeScale);
        Assert.NotEqual(at.y, Session.Runner.GetPosition().y);
        // Counting starts at 20 for the frames already run, so the second build of 1-1 must come
        // 75 to 77 frames after the death.
        int frames = 20;
        for (; Regex.Matches(Session.Output, "Building level: 1-1").Count < 2; frames++)
        {
            Session.Run("frames 1");
        }
        Assert.InRange(frames, 75, 77);
        // frames 0 only reads the status: the rebuilt runner is back at its start, alive, gravity
        // 1.
        Assert.Contains("runner (1.50, 1.50) alive | gravity 1", Session.Run("frames 0"));
    }

    [Fact]
    public void FallingOutOfTheLevelKills()
    {
        // The floor ends after column 2, so the runner walks off the open side and must be dead
        // within 50 frames.
        Session.Play("#......", "#L.....", "###....");
        Assert.Contains(" dead |", Session.Run("frames 50"));
    }

    [Fact]
    public void AnEnemyKillsFromTheSideAndIsKilledFromAbove()
    {
        string[] rows = { "#...........#", "#...........#", "#L...E......#", "#############" };
        Session.Play(rows);
        // E stands four cells ahead on the runner's row, and walking into it kills.
        Assert.Contains(" dead |", Session.Run("frames 50"));

        Session.Play(rows);
        // A tap at frame 9 lands the runner on the enemy: it lives, and the enemy is gone from the
        // scene and from the World's ENEMY list.
        Session.Run("frames 9", "press", "frames 1", "release", "frames 60");
        Assert.False(Session.Runner.death);
        Assert.Contains("volume 0.80", Session.Output);
        Assert.Empty(Object.FindObjectsOfType<Enemy>());
        Assert.Empty(Session.Find<World>().getWorldObjectsOfType(new[] { WorldObject.WORLD_OBJECT_TYPE.ENEMY }));

        Session.Play("#.....E...#", "#L....E...#", "###########");
        Session.Run("frames 150");
        Assert.Equal(2, Regex.Matches(Session.Output, "Building level: 1-1").Count);
    }

    [Fact]
    public void AMovingBlockFallsOnceTheRunnerStandsOnIt()
    {
        // M blocks sit in the floor at columns 3 and 9; after 40 frames the runner has crossed the
        // first, which has dropped below 0, while the far one stays at 0.5.
        Session.Play("#L........#", "###M#####M#");
        Session.Run("frames 40");
        MovingBlock[] blocks = Object.FindObjectsOfType<MovingBlock>().OrderBy(block => block.GetPosition().x).ToArray();
        Assert.True(blocks[0].GetPosition().y < 0f);
        Assert.Equal(0.5f, blocks[1].GetPosition().y);
    }

    [Fact]
    public void TheFlagPausesShowsThePanelAndUnlocksTheNextLevelForGood()
    {
        string[] rows = { "#......#", "#L..P..#", "########" };
        Session.Play(rows);
        // The flag at column 4 ends the level within 60 frames: the panel shows and progress moves
        // to 1-2.
        Assert.Contains("panels LevelCompletePanel | progress 1-2 | runner", Session.Run("frames 60"));
        Vector2 at = Session.Runner.GetPosition();
        Assert.Contains("| paused |", Session.Run("frames 30"));
        Assert.Equal(at, Session.Runner.GetPosition());
        Assert.StartsWith("scene LevelSelect", Session.Run("click Levels"));
        Assert.True(ButtonNamed("1-2").interactable);

        // Reopening on the same folder reads the saved file again, so 1-2 stays open and 1-3
        // locked.
        Session.Open();
        Session.Run("click Play");
        Assert.True(ButtonNamed("1-2").interactable);
        Assert.False(ButtonNamed("1-3").interactable);

        // 3-7 is the last level: finishing it shows GameWinPanel and progress stays 3-7.
        Session.Level("3-7", rows);
        File.WriteAllLines(PlayerPrefs.path, new[] { "unlockedWorld=3", "unlockedLevel=7" });
        Session.Open();
        Assert.Contains("panels GameWinPanel | progress 3-7", Session.Run("click Play", "click 3-7", "frames 60"));
    }

    [Fact]
    public void EachEventPlaysItsClipWithItsPitchAndVolume()
    {
        // A plain jump plays at pitch 0.60 to 0.70 and volume 0.50; the flag plays levelComplete
        // at 0.90 to 1.10 and full volume.
        Session.Play("#......#", "#L...P.#", "########");
        Session.Run("frames 5", "press", "frames 1", "release", "frames 60");
        Assert.Matches(@"sound jump pitch 0\.(6\d|70) volume 0\.50", Session.Output);
        Assert.Matches(@"sound levelComplete pitch (0\.9\d|1\.(0\d|10)) volume 1\.00", Session.Output);
    }

    [Fact]
    public void GroundOfTheLowestRowAndLeftmostColumnIsBuiltAndSpikesFlipUnderGround()
    {
        // A ^ with # right above it is drawn as v: the two under walls flip, the two under open
        // cells stay ^.
        Session.Play("#########", "#^.#....#", "#..^.#..#", "#.......#", "#.....^.#", "#L....#^#", "#########");
        Assert.Contains("#v.#....#", Example.Look());
        Assert.Contains("#..v.#..#", Example.Look());
        Assert.Contains("#.....^.#", Example.Look());
        Assert.Contains("#L....#^#", Example.Look());
        // The runner turns at the # in its row, then at the left wall, and stays at floor height.
        Session.Run("frames 60");
        Assert.Equal(-0.1f, Session.Runner.xVelocity);
        Session.Run("frames 60");
        Assert.Equal(0.1f, Session.Runner.xVelocity);
        Assert.Equal(1.4f, Session.Runner.GetPosition().y, 4);
    }
}
