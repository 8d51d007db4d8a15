/// <summary>
/// A FLAG_POLE object, not solid, so moving objects pass through it.
/// </summary>
public class FlagPole : WorldObject
{
    public override WORLD_OBJECT_TYPE GetWorldObjectType()
    {
        return WORLD_OBJECT_TYPE.FLAG_POLE;
    }
}
