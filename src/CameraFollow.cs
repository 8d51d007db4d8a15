using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    public Player player;
    public Vector2 min;
    public Vector2 max;

    /** Puts the camera on the runner, kept inside min and max.
     *
     */
    private void LateUpdate()
    {
        if (player == null)
        {
            return;
        }
        Vector2 p = player.GetPosition();
        // min and max start at zero, which pins the camera to the origin until they are set; z
        // keeps its depth.
        transform.position = new Vector3(Mathf.Clamp(p.x, min.x, max.x), Mathf.Clamp(p.y, min.y, max.y), transform.position.z);
    }
}
