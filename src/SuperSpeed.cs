/// <summary>
/// Marks a world object as a super speed pad, which triples the player's ground speed.
/// </summary>
public class SuperSpeed : WorldObject
{
    public override WORLD_OBJECT_TYPE GetWorldObjectType()
    {
        return WORLD_OBJECT_TYPE.SUPER_SPEED;
    }
}
