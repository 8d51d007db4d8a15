/// <summary>
/// Solid GROUND: moving objects stop flush against it.
/// </summary>
public class Ground : WorldObject
{
    public override WORLD_OBJECT_TYPE GetWorldObjectType()
    {
        return WORLD_OBJECT_TYPE.GROUND;
    }
}
