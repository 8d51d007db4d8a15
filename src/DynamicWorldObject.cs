using UnityEngine;

public abstract class DynamicWorldObject : WorldObject
{
    /** What stops a move: the rest are only touched. */
    private static WORLD_OBJECT_TYPE[] solidTypes = { WORLD_OBJECT_TYPE.GROUND, WORLD_OBJECT_TYPE.BLOCK, WORLD_OBJECT_TYPE.SUPER_JUMP, WORLD_OBJECT_TYPE.SUPER_SPEED, WORLD_OBJECT_TYPE.MOVING_BLOCK };

    /** Per FixedUpdate, as gravity is. */
    public float xVelocity = 0f;
    public float yVelocity = 0f;
    public float gravityScalar = 1f;

    public bool IsColliding(WorldObject other)
    {
        return IsColliding(other, 0f, 0f);
    }

    /** Whether this box, moved by the offset, overlaps the other's. Edges that only meet don't count.
     *
     */
    public bool IsColliding(WorldObject other, float xOffset, float yOffset)
    {
        Vector2 distance = other.GetPosition() - GetPosition();
        // The 0.001 margin keeps a box that Move left flush against another from counting as
        // overlapping it, so the next step is not stopped by it.
        return Mathf.Abs(distance.x - xOffset) < (GetWidth() + other.GetWidth()) / 2f - 0.001f &&
            Mathf.Abs(distance.y - yOffset) < (GetHeight() + other.GetHeight()) / 2f - 0.001f;
    }

    protected virtual void TriggerGroundCollision()
    {
    }

    protected virtual void TriggerWallCollision()
    {
    }

    /** One step: gravity, then the move along x and the move along y, each stopped flush at a solid object.
     *
     */
    protected void FixedUpdate()
    {
        // Gravity is applied first, so this step's fall is part of this step's move.
        yVelocity -= world.gravity * gravityScalar;
        // One axis at a time, so a floor underneath does not stop the run and a wall does not stop
        // the fall.
        if (Move(xVelocity, 0f))
        {
            TriggerWallCollision();
        }
        if (Move(0f, yVelocity))
        {
            // Read before the speed is zeroed: only a stop in gravity's direction counts as
            // landing; a head bump only ends the rise.
            bool withGravity = yVelocity * world.GravityDirection() < 0f;
            yVelocity = 0f;
            if (withGravity)
            {
                TriggerGroundCollision();
            }
        }
    }

    /** Moves by the step; on overlapping solid objects, stands flush against the nearest and returns true.
     *
     */
    private bool Move(float xStep, float yStep)
    {
        // A zero step checks nothing and reports no hit.
        if (xStep == 0f && yStep == 0f)
        {
            return false;
        }
        Vector2 p = GetPosition() + new Vector2(xStep, yStep);
        // Moved first, as IsColliding reads the current position.
        SetPosition(p - colliderBox.offset);
        bool hit = false;
        foreach (WorldObject other in world.getWorldObjectsOfType(solidTypes))
        {
            if (other != this && IsColliding(other))
            {
                hit = true;
                Vector2 gap = (GetSize() + other.GetSize()) / 2f;
                Vector2 o = other.GetPosition();
                // Of all overlapped solids the nearest wins: moving right, x is the least o.x −
                // gap.x; widths 0.8 and 1 give a gap of 0.9.
                p.x = xStep > 0f ? Mathf.Min(p.x, o.x - gap.x) : xStep < 0f ? Mathf.Max(p.x, o.x + gap.x) : p.x;
                p.y = yStep > 0f ? Mathf.Min(p.y, o.y - gap.y) : yStep < 0f ? Mathf.Max(p.y, o.y + gap.y) : p.y;
            }
        }
        SetPosition(p - colliderBox.offset);
        return hit;
    }
}
