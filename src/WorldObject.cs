/*
 * Base class for every placed object. It reports its type to World's registry, holds the World it
 * belongs to, and gives position and size from the attached ColliderBox. Its sprite renderers are
 * cached once and used to flip the art upside down.
 */
using UnityEngine;

public abstract class WorldObject : MonoBehaviour
{
    public enum WORLD_OBJECT_TYPE
    {
        PLAYER,
        GROUND,
        FLAG,
        FLAG_POLE,
        SPIKE,
        SUPER_SPEED,
        SUPER_JUMP,
        GRAVITY,
        BLOCK,
        MOVING_BLOCK,
        ENEMY
    }
    protected World world;

    public abstract WORLD_OBJECT_TYPE GetWorldObjectType();

    protected ColliderBox colliderBox;
    protected SpriteRenderer[] spriteRenderers;

    private void Awake()
    {
        colliderBox = GetComponent<ColliderBox>();
    }

    private void Start()
    {
        if (spriteRenderers == null)
        {
            spriteRenderers = GetComponentsInChildren<SpriteRenderer>();
        }
    }

    public void SetWorld(World w)
    {
        world = w;
    }

    public void Flip()
    {
        // Flip can run right after Instantiate, before Start, so the renderers are also fetched
        // here.
        if (spriteRenderers == null)
        {
            spriteRenderers = GetComponentsInChildren<SpriteRenderer>();
        }
        foreach (SpriteRenderer spriteRenderer in spriteRenderers)
        {
            spriteRenderer.flipY = true;
        }
    }

    public Vector2 GetPosition()
    {
        Vector2 p = transform.position;
        // Returns the collider centre, which is the transform position plus the offset.
        // SetPosition writes the transform position itself.
        return p + colliderBox.offset;
    }

    public void SetPosition(Vector2 p)
    {
        transform.position = p;
    }

    public Vector2 GetSize()
    {
        return colliderBox.size;
    }

    public float GetHeight()
    {
        return colliderBox.size.y;
    }

    public float GetWidth()
    {
        return colliderBox.size.x;
    }
}
