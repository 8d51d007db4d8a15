/*
 * Button handlers for the home screen: open level select, or swap the home panel for the about
 * panel.
 */
using UnityEngine;

public class HomeUIController : MonoBehaviour
{
    public HomeController homeController;
    public GameObject homePanel;
    public GameObject aboutPanel;

    public void LoadLevelSelect()
    {
        GameMaster.GoTo(GameMaster.SCENE.LEVEL_SELECT);
    }

    public void SetAboutPanel(bool show)
    {
        homePanel.SetActive(!show);
        aboutPanel.SetActive(show);
    }
}
