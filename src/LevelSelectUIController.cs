using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Greys out and disables level buttons past the saved progress, and routes button clicks into the
/// game scene for a chosen world and level.
/// </summary>
public class LevelSelectUIController : MonoBehaviour
{
    public LevelSelectController levelSelectController;
    public List<Button> world1Buttons;
    public List<Button> world2Buttons;
    public List<Button> world3Buttons;

    /** Starts this instance.
     *
     */
    private void Start()
    {
        //Go through each world and section all levels above unlocked level.
        //Enumerate through each world's buttons and set them apporpriately
        int unlockedWorld = GameMaster.GetUnlockedWorld();
        int unlockedLevel = GameMaster.GetUnlockedLevel();
        // Worlds before the unlocked one stay fully enabled. An unlocked world outside 1 to 3
        // disables no buttons at all.
        if (unlockedWorld == 1)
        {
            for (int x = 0; x < world1Buttons.Count; x++)
            {
                // Button index is zero-based and levels are one-based. With unlockedLevel 3,
                // indexes 3 and up (levels 4 and up) are disabled.
                if (x+1 > unlockedLevel)
                {
                    DisableButton(world1Buttons[x]);
                }
            }
            // Every world after the unlocked one is locked entirely, whatever its level count.
            for (int x = 0; x < world2Buttons.Count; x++)
            {
                DisableButton(world2Buttons[x]);
            }
            for (int x = 0; x < world3Buttons.Count; x++)
            {
                DisableButton(world3Buttons[x]);
            }
        } else if (unlockedWorld == 2)
        {
            for (int x = 0; x < world2Buttons.Count; x++)
            {
                if (x+1 > unlockedLevel)
                {
                    DisableButton(world2Buttons[x]);
                }
            }
            for (int x = 0; x < world3Buttons.Count; x++)
            {
                DisableButton(world3Buttons[x]);
            }
        } else if (unlockedWorld == 3)
        {
            for (int x = 0; x < world3Buttons.Count; x++)
            {
                if (x+1 > unlockedLevel)
                {
                    DisableButton(world3Buttons[x]);
                }
            }
        }
    }

    /** Disables the button described by button.
     *
     * @param button The button.
     */
    private void DisableButton(Button button)
    {
        button.interactable = false;
        Color col = new Color(0.5f, 0.5f, 0.5f);
        // GetComponentsInChildren includes the button's own Image, so the background is greyed
        // along with any child icons. Alpha stays at 1.
        foreach(Image img in button.GetComponentsInChildren<Image>())
        {
            img.color = col;
        }
    }

    /** Loads the home.
     *
     */
    public void LoadHome()
    {
        GameMaster.GoTo(GameMaster.SCENE.HOME);
    }

    /** Loads the world 1 game.
     * Set the world and level from input.
     * @param level The level to load.
     */
    public void LoadWorld1Game(int level)
    {
        // World and level are set before GoTo so they are already stored when the game scene
        // loads.
        GameMaster.SetWorld(1);
        GameMaster.SetLevel(level);
        GameMaster.GoTo(GameMaster.SCENE.GAME);
    }

    /** Loads the world 2 game.
     * Set the world and level from input.
     * @param level The level to load.
     */
    public void LoadWorld2Game(int level)
    {
        GameMaster.SetWorld(2);
        GameMaster.SetLevel(level);
        GameMaster.GoTo(GameMaster.SCENE.GAME);
    }

    /** Loads the world 3 game.
     * Set the world and level from input.
     * @param level The level to load.
     */
    public void LoadWorld3Game(int level)
    {
        GameMaster.SetWorld(3);
        GameMaster.SetLevel(level);
        GameMaster.GoTo(GameMaster.SCENE.GAME);
    }
}
