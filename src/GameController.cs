/*
 * Keeps the Game scene's controller in a static so that other code reaches it through static
 * calls. Awake stores it, and Start builds the level GameMaster holds, passing level before world.
 * LoadLevel hides both result panels and unpauses before building, while each Show call reveals
 * its panel and pauses. Every static call needs Awake to have run first.
 */
using UnityEngine;

public class GameController : MonoBehaviour
{
    private static GameController instance;

    public WorldBuilder worldBuilder;
    public GameObject levelCompletePanel;
    public GameObject gameWinPanel;

    private bool paused = false;

    private void Awake()
    {
        instance = this;
    }

    /** Builds the level GameMaster holds.
     *
     */
    private void Start()
    {
        LoadLevel(GameMaster.GetLevel(), GameMaster.GetWorld());
    }

    public static void LoadLevel(int level, int world)
    {
        instance.paused = false;
        instance.levelCompletePanel.SetActive(false);
        instance.gameWinPanel.SetActive(false);
        instance.worldBuilder.BuildWorld(level, world);
    }

    public static void ShowLevelComplete()
    {
        instance.levelCompletePanel.SetActive(true);
        instance.paused = true;
    }

    public static void ShowGameWin()
    {
        instance.gameWinPanel.SetActive(true);
        instance.paused = true;
    }

    public static bool IsPaused()
    {
        return instance.paused;
    }

    /** The panels' button: back to Level Select.
     *
     */
    public void LoadLevelSelect()
    {
        GameMaster.GoTo(GameMaster.SCENE.LEVEL_SELECT);
    }
}
