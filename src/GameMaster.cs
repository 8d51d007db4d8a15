/*
 * Keeps one game-wide object that holds the current world and level in memory, stores unlock
 * progress in PlayerPrefs, and switches scenes by enum. The first instance to wake becomes the
 * static instance and survives scene loads. Every static method reads through that instance, so an
 * Awake must have run first. UnlockNext works out the next level from the current one and saves it
 * only when it moves progress forward.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameMaster : MonoBehaviour
{
    public static GameMaster instance;

    private string unlockedWorld = "unlockedWorld";
    private string unlockedLevel = "unlockedLevel";

    private string SCENE_HOME = "Home";
    private string SCENE_LEVEL_SELECT = "LevelSelect";
    private string SCENE_GAME = "Game";

    private int currentLevel = 1;
    private int currentWorld = 1;

    public enum SCENE
    {
        HOME,
        LEVEL_SELECT,
        GAME
    };

    private void Awake()
    {
        // Later copies, such as one placed in a reloaded scene, are destroyed so the first
        // instance stays.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }

        // On first run both progress keys are set to 1, which unlocks world 1 level 1.
        if (!PlayerPrefs.HasKey(unlockedWorld))
        {
            PlayerPrefs.SetInt(unlockedWorld, 1);
        }
        if (!PlayerPrefs.HasKey(unlockedLevel))
        {
            PlayerPrefs.SetInt(unlockedLevel, 1);
        }

        Application.targetFrameRate = 60;
    }

    public static void UnlockNext()
    {
        int world = GetWorld();
        int level = GetLevel();

        // Each world has seven levels. Going past level 7 moves to level 1 of the next world,
        // capped at world 3: 1-7 becomes 2-1, and 3-7 becomes 3-1.
        level++;
        if (level == 8)
        {
            if (world < 3)
            {
                world++;
            }
            level = 1;
        }

        int oldWorld = PlayerPrefs.GetInt(instance.unlockedWorld);
        int oldLevel = PlayerPrefs.GetInt(instance.unlockedLevel);
        // Only forward progress is saved. With 2-3 stored, finishing 1-5 gives 1-6, which is not
        // saved, while finishing 2-3 gives 2-4, which is.
        if ((world == oldWorld && oldLevel < level) || world > oldWorld)
        {
            PlayerPrefs.SetInt(instance.unlockedWorld, world);
            PlayerPrefs.SetInt(instance.unlockedLevel, level);
        }
    }

    public static int GetUnlockedWorld()
    {
        return PlayerPrefs.GetInt(instance.unlockedWorld);
    }

    public static int GetUnlockedLevel()
    {
        return PlayerPrefs.GetInt(instance.unlockedLevel);
    }

    public static void SetWorld(int world)
    {
        instance.currentWorld = world;
    }

    public static int GetWorld()
    {
        return instance.currentWorld;
    }

    public static void SetLevel(int level)
    {
        instance.currentLevel = level;
    }

    public static int GetLevel()
    {
        return instance.currentLevel;
    }

    public static void GoTo(SCENE scene)
    {
        switch (scene)
        {
            case SCENE.HOME:
                SceneManager.LoadScene(instance.SCENE_HOME);
                break;
            case SCENE.LEVEL_SELECT:
                SceneManager.LoadScene(instance.SCENE_LEVEL_SELECT);
                break;
            case SCENE.GAME:
                SceneManager.LoadScene(instance.SCENE_GAME);
                break;
        }
    }
}
