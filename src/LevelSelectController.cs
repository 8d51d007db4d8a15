/*
 * Level select scene object that keeps a reference to its UI controller.
 */
using UnityEngine;

public class LevelSelectController : MonoBehaviour
{
    public LevelSelectUIController levelSelectUIController;
}
