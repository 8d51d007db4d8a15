/*
 * Holds the current gravity value and a registry of world objects grouped by type. Queries that
 * combine several types are cached by a key. WorldBuilder resets the registry and registers each
 * spawned object. Player queries it every physics step to test against ground, pads, hazards and
 * enemies.
 */
using System.Collections.Generic;
using UnityEngine;

public class World : MonoBehaviour
{
    public float gravity = -0.1f;
    private Dictionary<WorldObject.WORLD_OBJECT_TYPE, List<WorldObject>> worldObjects = new Dictionary<WorldObject.WORLD_OBJECT_TYPE, List<WorldObject>>();
    private Dictionary<string, List<WorldObject>> worldObjectsCache = new Dictionary<string, List<WorldObject>>();

    public int GravityDirection()
    {
        // Zero or positive gravity gives 1 and negative gravity gives -1. Callers multiply offsets
        // and impulses by this value.
        if (gravity < 0f)
        {
            return -1;
        }
        return 1;
    }

    public void Reset()
    {
        // New dictionaries drop every registration and cached query. WorldBuilder does this before
        // it builds a level.
        worldObjects = new Dictionary<WorldObject.WORLD_OBJECT_TYPE, List<WorldObject>>();
        worldObjectsCache = new Dictionary<string, List<WorldObject>>();
    }

    public void DeRegisterObject(WorldObject worldObject)
    {
        // The object's type must already have been registered, or the indexer throws
        // KeyNotFoundException.
        worldObjects[worldObject.GetWorldObjectType()].Remove(worldObject);
        foreach (string key in worldObjectsCache.Keys)
        {
            // Keys are matched by substring, so FLAG also matches FLAG_POLE keys. The list
            // membership check makes that harmless.
            if (key.Contains(worldObject.GetWorldObjectType().ToString()) && worldObjectsCache[key].Contains(worldObject))
            {
                worldObjectsCache[key].Remove(worldObject);
            }
        }
    }

    public void RegisterObject(WorldObject worldObject)
    {
        // Gives the object this World, so its own queries and gravity reads work.
        worldObject.SetWorld(this);

        if (!worldObjects.ContainsKey(worldObject.GetWorldObjectType()))
        {
            worldObjects.Add(worldObject.GetWorldObjectType(), new List<WorldObject>());
        }

        worldObjects[worldObject.GetWorldObjectType()].Add(worldObject);
    }

    public List<WorldObject> getWorldObjectsOfType(WorldObject.WORLD_OBJECT_TYPE[] worldObjectTypes)
    {
        // The key is the type names joined in order: GROUND then BLOCK gives GROUNDBLOCK. The same
        // types in another order make a separate entry.
        string key = "";
        foreach (WorldObject.WORLD_OBJECT_TYPE worldObjectType in worldObjectTypes)
        {
            key += worldObjectType.ToString();
        }

        // A cached list is returned as the same shared instance and is never rebuilt by later
        // RegisterObject calls. Queries should therefore come after registration.
        if (worldObjectsCache.ContainsKey(key))
        {
            return worldObjectsCache[key];
        }

        List<WorldObject> result = new List<WorldObject>();
        foreach (WorldObject.WORLD_OBJECT_TYPE worldObjectType in worldObjectTypes)
        {
            if (worldObjects.ContainsKey(worldObjectType))
            {
                result.AddRange(worldObjects[worldObjectType]);
            }
        }

        Debug.Log(key + "- " + result.Count);
        worldObjectsCache.Add(key, result);

        return result;
    }

    public List<WorldObject> getWorldObjectsOfType(List<WorldObject.WORLD_OBJECT_TYPE> worldObjectTypes)
    {
        return getWorldObjectsOfType(worldObjectTypes.ToArray());
    }
}
