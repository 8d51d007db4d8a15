/// <summary>
/// Marks a world object as a super jump pad, which Player probes beneath its feet.
/// </summary>
public class SuperJump : WorldObject
{
    public override WORLD_OBJECT_TYPE GetWorldObjectType()
    {
        return WORLD_OBJECT_TYPE.SUPER_JUMP;
    }
}
