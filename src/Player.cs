/*
 * Drives the player. Update turns taps, clicks or Space into buffered jumps whose height depends
 * on how long the input is held. FixedUpdate runs the base movement, then handles ground speed,
 * gravity pads, hazards, the goal, moving blocks and enemies. The overridden ground and wall hooks
 * set grounded or walled, and Update reads these flags to choose a ground jump or a wall jump.
 * Every probe offset and jump impulse is multiplied by world.GravityDirection(), so they all
 * reverse when a gravity pad negates world.gravity. After death the body is moved by hand, time
 * freezes briefly and the level reloads.
 */
using System.Collections.Generic;
using UnityEngine;

public class Player : DynamicWorldObject
{
    private bool grounded = false;
    private bool walled = false;
    public bool death = false;
    /// <summary>
    /// Holds +1 or -1, the sign of the run velocity; it flips on grounded wall bounces and on wall
    /// jumps.
    /// </summary>
    private int currentDirection = 1;

    public float minY;
    public float maxY;
    public float runSpeed = 1f;
    public float jumpSpeed = 5f;

    private bool jumpButtonPressed;
    private float jumpButtonTime = 0f;
    /// <summary>
    /// The longest time in seconds that a held jump keeps the halved gravity.
    /// </summary>
    private float maxJumpButtonTime = 0.5f;

    /// <summary>
    /// Jump buffer: a press is remembered for up to 0.2 s, so it can still fire on landing.
    /// </summary>
    private bool jumpRequested = false;
    private float jumpRequestTime = 0f;

    public override WORLD_OBJECT_TYPE GetWorldObjectType()
    {
        return WORLD_OBJECT_TYPE.PLAYER;
    }

    /// <summary>
    /// Records whether a gravity pad was touched in the previous step, so gravity flips only on the
    /// change to touching.
    /// </summary>
    private bool collidingGravity = false;

    protected override void TriggerGroundCollision()
    {
        grounded = true;
        walled = false;
    }

    protected override void TriggerWallCollision()
    {
        // On the ground, a wall turns the player around at run speed. In the air, the player
        // clings with all velocity cleared, which makes WallJump available.
        if (grounded)
        {
            currentDirection *= -1;
            xVelocity = currentDirection * runSpeed;
        }
        else
        {
            walled = true;
            xVelocity = 0f;
            yVelocity = 0f;
        }
    }

    private void Jump()
    {
        if (IsTouchingSuperJump())
        {
            SoundController.Play(SoundController.SOUND.BIG_JUMP);
            // A super jump pad underfoot gives 1.25 times the jump speed: a jump speed of 5
            // becomes 6.25, signed by the gravity direction.
            yVelocity += jumpSpeed * 1.25f * world.GravityDirection();
        }
        else
        {
            SoundController.Play(SoundController.SOUND.JUMP);
            yVelocity += jumpSpeed * world.GravityDirection();
        }
    }

    private void WallJump()
    {
        SoundController.Play(SoundController.SOUND.JUMP);
        walled = false;
        // Vertical speed is cleared first, so leftover speed from the wall slide doesn't change
        // the jump.
        yVelocity = 0f;
        yVelocity += jumpSpeed * world.GravityDirection();

        currentDirection *= -1;
        xVelocity = currentDirection * runSpeed;
    }

    private void Death()
    {
        // This guard stops later hazard hits from restarting the sound, the freeze or the reload.
        if (death)
        {
            return;
        }
        death = true;
        xVelocity = 0f;
        yVelocity = 0f;
        // Death hop: both speeds are zeroed, then one jump impulse is added. The dead branch of
        // FixedUpdate moves the body from there.
        yVelocity += jumpSpeed * world.GravityDirection();

        SoundController.Play(SoundController.SOUND.DEATH);
        StartCoroutine(PauseForSeconds(0.25f));
        // Invoke counts scaled time, so the 0.25 s freeze pushes the reload to about 1.25 s of
        // real time.
        Invoke("ReloadLevel", 1f);
    }

    System.Collections.IEnumerator PauseForSeconds(float pauseDuration)
    {
        float originalTimeScale = Time.timeScale;

        // Time is stopped, so the wait adds unscaled frame time. The saved scale is restored
        // afterwards.
        Time.timeScale = 0f;
        float t = 0f;

        while (t < pauseDuration)
        {
            yield return null;
            t += Time.unscaledDeltaTime;
        }

        Time.timeScale = originalTimeScale;
    }

    private void ReloadLevel()
    {
        // Gravity is negated when its direction is -1, so the reloaded level starts with direction
        // 1.
        if (world.GravityDirection() == -1)
        {   //reset gravity
            world.gravity *= -1f;
        }
        GameController.LoadLevel(GameMaster.GetLevel(), GameMaster.GetWorld());
    }

    private void LevelComplete()
    {
        SoundController.Play(SoundController.SOUND.LEVEL_COMPLETE);
        // World 3 level 7 is the final level, so it shows the win screen and unlocks nothing.
        if (GameMaster.GetWorld() == 3 && GameMaster.GetLevel() == 7)
        {
            GameController.ShowGameWin();
        }
        else
        {
            GameController.ShowLevelComplete();
            GameMaster.UnlockNext();
        }
    }

    private void Update()
    {
        if (GameController.IsPaused())
            return;

        if (!death)
        {
            //request jump
            if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began ||
                Input.GetKeyDown(KeyCode.Space) || Input.GetMouseButtonDown(0))
            {
                jumpRequested = true;
                jumpRequestTime = 0f;
            }

            // The timer grows every frame, including the frame of the press, and the request is
            // dropped after 0.2 s. A tap 0.15 s before landing therefore still jumps on landing.
            if (jumpRequested)
            {
                jumpRequestTime += Time.deltaTime;
            }

            //Allow a jump to be triggered a bit early
            if (jumpRequestTime > 0.2f)
            {
                jumpRequested = false;
            }


            if (jumpRequested)
            {
                //Trigger jump
                if (grounded)
                {
                    jumpRequested = false;
                    jumpButtonPressed = true;
                    // Gravity is halved while the input is held, up to maxJumpButtonTime, so
                    // longer presses give higher jumps.
                    gravityScalar = 0.5f;
                    Jump();
                }
                else if (walled)
                {
                    jumpRequested = false;
                    jumpButtonPressed = true;
                    gravityScalar = 0.5f;
                    WallJump();
                }
            }

            //Stop jump
            if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended ||
                Input.GetKeyUp(KeyCode.Space) || Input.GetMouseButtonUp(0) || jumpButtonTime > maxJumpButtonTime)
            {
                // Releasing the input, or holding it past 0.5 s, restores full gravity and resets
                // the hold timer.
                jumpButtonTime = 0f;
                jumpButtonPressed = false;
                gravityScalar = 1f;
            }

            //Jump time
            if (jumpButtonPressed)
            {
                jumpButtonTime += Time.deltaTime;
            }
        }
    }

    private void FixedUpdate()
    {
        if (GameController.IsPaused())
            return;
        if (!death)
        {
            if (walled)
            {
                // Clinging lasts only while a wall is still within 0.01 units on either side.
                walled = IsTouchingWall();
            }

            if (walled)
            {
                // Wall slide: vertical speed is divided by 1.25 each step, for example 0.5, then
                // 0.4, then 0.32.
                yVelocity /= 1.25f;
            }

            //super call
            base.FixedUpdate();

            if (grounded)
            {
                // Grounded stays true only if the base update left vertical speed at exactly zero.
                // The ground hook sets it again on each landing.
                grounded = yVelocity == 0;
            }

            //Slow player down on the ground till they get back to the target xVelocity
            if (grounded)
            {
                if (IsTouchingSuperSpeed())
                {
                    // A super speed pad underfoot sets triple run speed in the facing direction.
                    xVelocity = currentDirection * runSpeed * 3f;
                }
                else if (Mathf.Abs(xVelocity * 0.95f) > Mathf.Abs(currentDirection * runSpeed))
                {
                    // Above run speed, ground speed decays by 5% per step. With run speed 1 and x
                    // speed 3 it goes 2.85, 2.71 and so on, until 0.95 times the speed is no
                    // longer above 1. It then snaps to exactly 1 in the current direction.
                    xVelocity *= 0.95f;
                }

                else
                {
                    xVelocity = currentDirection * runSpeed;
                }
            }

            bool tempCollidingGravity = IsTouchingGravity();
            // Edge check: gravity flips once when a pad is first touched, not on every step spent
            // on it.
            if (collidingGravity != tempCollidingGravity)
            {
                collidingGravity = tempCollidingGravity;
                if (collidingGravity)
                {
                    world.gravity *= -1f;
                    SoundController.Play(SoundController.SOUND.GRAVITY);
                }
            }

            // Leaving the level's vertical range kills the player: below minY when the direction
            // is 1, above maxY when it is -1. Here && binds tighter than ||.
            if (IsTouchingSpike() || GetPosition().y < minY && world.GravityDirection() == 1 || GetPosition().y > maxY && world.GravityDirection() == -1)
            {
                Death();
            }

            if (IsTouchingFlag())
            {
                LevelComplete();
            }

            CheckTouchingMovingBlock();
            CheckTouchingEnemy();
        }
        else
        {
            // Dead branch: there are no collisions. Each step the position moves by the velocity,
            // and gravity times gravityScalar is subtracted from vertical speed.
            Vector2 p = GetPosition();
            yVelocity -= world.gravity * gravityScalar;
            p += new Vector2(xVelocity, yVelocity);
            SetPosition(p);
        }
    }

    private bool IsTouchingWall()
    {
        foreach (WorldObject worldObject in world.getWorldObjectsOfType(new List<WorldObject.WORLD_OBJECT_TYPE> { WORLD_OBJECT_TYPE.GROUND, WORLD_OBJECT_TYPE.BLOCK, WORLD_OBJECT_TYPE.SUPER_JUMP, WORLD_OBJECT_TYPE.SUPER_SPEED }))
        {
            // Wall probe: the collision box is shifted 0.01 left or right and tested against
            // ground, blocks and both pad types.
            if (IsColliding(worldObject, -0.01f, 0f) || IsColliding(worldObject, 0.01f, 0f))
            {
                return true;
            }
        }
        return false;
    }

    private bool IsTouchingSuperSpeed()
    {
        foreach (WorldObject worldObject in world.getWorldObjectsOfType(new List<WorldObject.WORLD_OBJECT_TYPE> { WORLD_OBJECT_TYPE.SUPER_SPEED }))
        {
            // Three probes, at 0.1 left, centre and 0.1 right, each shifted 0.1 against the jump
            // direction. A pad under either edge of the player therefore counts.
            if (IsColliding(worldObject, -0.1f, -0.1f * world.GravityDirection()) || IsColliding(worldObject, 0f, -0.1f * world.GravityDirection()) || IsColliding(worldObject, 0.1f, -0.1f * world.GravityDirection()))
            {
                return true;
            }
        }
        return false;
    }

    private void CheckTouchingEnemy()
    {
        foreach (Enemy enemy in world.getWorldObjectsOfType(new List<WorldObject.WORLD_OBJECT_TYPE> { WORLD_OBJECT_TYPE.ENEMY }))
        {
            if (IsColliding(enemy))
            {
                if (!enemy.death)
                {
                    if (world.GravityDirection() == 1)
                    {
                        // Stomp test: the player's lower edge (centre minus half height) must be
                        // above the enemy's centre. A player at y 2 with height 1 has an edge at
                        // 1.5, which is above an enemy at 1.2. The enemy dies and the player
                        // bounces at 1.25 times jump speed.
                        if (GetPosition().y - GetSize().y / 2 > enemy.GetPosition().y)
                        {
                            enemy.Kill();
                            yVelocity = jumpSpeed * 1.25f * world.GravityDirection();
                            SoundController.Play(SoundController.SOUND.BIG_JUMP);
                            continue;
                        }
                    }
                    else if (world.GravityDirection() == -1)
                    {
                        // Mirrored test for gravity direction -1: the player's upper edge must be
                        // below the enemy's centre.
                        if (GetPosition().y + GetSize().y / 2 < enemy.GetPosition().y)
                        {
                            enemy.Kill();
                            yVelocity = jumpSpeed * 1.25f * world.GravityDirection();
                            SoundController.Play(SoundController.SOUND.BIG_JUMP);
                            continue;
                        }
                    }
                    // Any other contact with a living enemy kills the player.
                    Death();
                }
            }
        }
    }

    private void CheckTouchingMovingBlock()
    {
        foreach (WorldObject worldObject in world.getWorldObjectsOfType(new List<WorldObject.WORLD_OBJECT_TYPE> { WORLD_OBJECT_TYPE.MOVING_BLOCK }))
        {
            // Two probes at the lower corners, shifted 0.1 against the jump direction, notify each
            // moving block underfoot.
            if (IsColliding(worldObject, -0.1f, -0.1f * world.GravityDirection()) || IsColliding(worldObject, 0.1f, -0.1f * world.GravityDirection()))
            {
                ((MovingBlock)worldObject).TriggerPlayerTouch();
            }
        }
    }

    private bool IsTouchingSuperJump()
    {
        foreach (WorldObject worldObject in world.getWorldObjectsOfType(new List<WorldObject.WORLD_OBJECT_TYPE> { WORLD_OBJECT_TYPE.SUPER_JUMP }))
        {
            // A super jump only counts when a pad lies within 0.01 beneath the feet, on the side
            // opposite the jump direction.
            if (IsColliding(worldObject, 0f, -0.01f * world.GravityDirection()))
            {
                return true;
            }
        }
        return false;
    }

    private bool IsTouchingSpike()
    {
        foreach (WorldObject worldObject in world.getWorldObjectsOfType(new List<WorldObject.WORLD_OBJECT_TYPE> { WORLD_OBJECT_TYPE.SPIKE }))
        {
            if (IsColliding(worldObject))
            {
                return true;
            }
        }
        return false;
    }

    private bool IsTouchingFlag()
    {
        // Touching either the flag or its pole completes the level.
        foreach (WorldObject worldObject in world.getWorldObjectsOfType(new List<WorldObject.WORLD_OBJECT_TYPE> { WORLD_OBJECT_TYPE.FLAG, WORLD_OBJECT_TYPE.FLAG_POLE }))
        {
            if (IsColliding(worldObject))
            {
                return true;
            }
        }
        return false;
    }

    private bool IsTouchingGravity()
    {
        foreach (WorldObject worldObject in world.getWorldObjectsOfType(new List<WorldObject.WORLD_OBJECT_TYPE> { WORLD_OBJECT_TYPE.GRAVITY }))
        {
            // A gravity pad counts only within 0.01 beneath the feet, using the same probe as the
            // super jump pad.
            if (IsColliding(worldObject, 0f, -0.01f * world.GravityDirection()))
            {
                return true;
            }
        }
        return false;
    }
}
