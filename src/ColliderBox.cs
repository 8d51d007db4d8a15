using UnityEngine;

/** The object's box for collisions, centred at its position plus offset.
 *
 */
public class ColliderBox : MonoBehaviour
{
    public Vector2 offset;
    /// <summary>
    /// One tile square unless a prefab sets the size.
    /// </summary>
    public Vector2 size = new Vector2(1f, 1f);
}
