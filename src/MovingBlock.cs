using UnityEngine;

public class MovingBlock : WorldObject
{
    private bool moving = false;
    private float yVelocity = 0f;

    public override WORLD_OBJECT_TYPE GetWorldObjectType()
    {
        return WORLD_OBJECT_TYPE.MOVING_BLOCK;
    }

    /** Sets the block going: from then on it falls with the world's gravity.
     *
     */
    public void TriggerPlayerTouch()
    {
        moving = true;
    }

    private void FixedUpdate()
    {
        if (moving)
        {
            // Not scaled by a gravityScalar and never checked for collisions, so once touched it
            // keeps moving.
            yVelocity -= world.gravity;
            SetPosition(GetPosition() + new Vector2(0f, yVelocity));
        }
    }
}
