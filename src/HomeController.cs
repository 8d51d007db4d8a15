/*
 * Home screen scene object that keeps a reference to its UI controller.
 */
using UnityEngine;

public class HomeController : MonoBehaviour
{
    public HomeUIController homeUIController;

}
