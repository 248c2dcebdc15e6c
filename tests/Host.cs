using System.Reflection;
using FivePebbles;
using RWCustom;
using UnityEngine;
using Xunit;

// The options are static and the mod's hooks add up, so the tests run one at a time against one
// enabled plugin.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Plays the host's part: enables the mod once as BepInEx and the game do, and builds rooms.</summary>
public static class Host
{
    public static readonly Plugin Plugin = Enable();

    private static Plugin Enable()
    {
        var plugin = new Plugin();
        typeof(Plugin).GetMethod("OnEnable", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(plugin, null);
        new RainWorld().OnModsInit();
        return plugin;
    }

    public static Room NewRoom()
    {
        _ = Plugin;
        var game = new RainWorldGame(new RainWorld());
        return new Room(game, new World(game, 1).abstractRooms[0]);
    }

    public static T Place<T>(Room room, T obj) where T : PhysicalObject
    {
        obj.PlaceInRoom(room);
        return obj;
    }

    public static AbstractPhysicalObject Abstract(Room room, AbstractPhysicalObject.AbstractObjectType type, int x, int y) =>
        new(room.world, type, null, new WorldCoordinate(0, x, y, 0), room.game.GetNewID());

    public static Creature NewCreature(Room room, int x, int y) => Place(room, new Creature(Abstract(room, AbstractPhysicalObject.AbstractObjectType.Creature, x, y), room.world));

    public static Player NewPlayer(Room room, int x, int y) => Place(room, new Player(Abstract(room, AbstractPhysicalObject.AbstractObjectType.Creature, x, y), room.world));

    /// <summary>Realizes a pebble as the game realizes one that its room holds, and draws it once so that it takes its colour.</summary>
    public static FivePebbles.FivePebbles NewPebble(Room room, float hue, int x = 5, int y = 5)
    {
        var abstractPebble = new FivePebblesAbstract(room.world, new WorldCoordinate(0, x, y, 0), room.game.GetNewID()) { hue = hue };
        room.abstractRoom.AddEntity(abstractPebble);
        abstractPebble.Realize();
        var pebble = Place(room, (FivePebbles.FivePebbles)abstractPebble.realizedObject);
        Draw(room, pebble);
        return pebble;
    }

    public static RoomCamera.SpriteLeaser Draw(Room room, IDrawable obj)
    {
        var camera = new RoomCamera(room);
        var sLeaser = new RoomCamera.SpriteLeaser(obj, camera);
        obj.ApplyPalette(sLeaser, camera, new RoomPalette { blackColor = new Color(0f, 0f, 0f) });
        obj.DrawSprites(sLeaser, camera, 1f, Vector2.zero);
        return sLeaser;
    }

    /// <summary>Lights a pebble with a hit as the game does; a pebble that has not updated yet has no spent timer, so it is updated first.</summary>
    public static void Hit(FivePebbles.FivePebbles pebble, Creature target)
    {
        pebble.room.Update();
        Random.InitState(1);
        Assert.True(pebble.HitSomething(new SharedPhysics.CollisionResult(target, target.mainBodyChunk), false));
    }

    /// <summary>Updates the room until the pebble is used up, at most the given number of times.</summary>
    public static void UpdateUntilGone(FivePebbles.FivePebbles pebble, int times = 3000)
    {
        for (int i = 0; i < times && !pebble.slatedForDeletion; i++) pebble.room.Update();
    }
}
