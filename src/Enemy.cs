using UnityEngine;

public class Enemy : DynamicWorldObject
{
    public bool death = false;
    public float minY;
    public float maxY;

    public override WORLD_OBJECT_TYPE GetWorldObjectType()
    {
        return WORLD_OBJECT_TYPE.ENEMY;
    }

    public void Kill()
    {
        death = true;
    }

    /** Alive, it keeps to the ground; dead, it drops out of the level and is taken out of the world.
     *
     */
    private void FixedUpdate()
    {
        if (!death)
        {
            // Only the most derived FixedUpdate is sent, so the alive step calls the base one
            // itself.
            base.FixedUpdate();
            return;
        }
        // Dead, it moves without collision and falls through solids.
        Vector2 p = GetPosition();
        yVelocity -= world.gravity * gravityScalar;
        p += new Vector2(xVelocity, yVelocity);
        SetPosition(p);
        // Removed once below minY with gravity down, or above maxY with gravity up.
        if (p.y < minY && world.GravityDirection() == 1 || p.y > maxY && world.GravityDirection() == -1)
        {
            world.DeRegisterObject(this);
            Destroy(gameObject);
        }
    }
}
