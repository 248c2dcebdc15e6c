// Plays the host's part: loads the mod as BepInEx and the game do, then plays it in one room.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BepInEx;
using Menu.Remix.MixedUI;
using UnityEngine;
using Pebble = FivePebbles.FivePebbles;

// 1. BepInEx finds the plug-in class in the mod's assembly, creates it and enables it.
var assembly = Assembly.Load("FivePebbles");
var pluginType = assembly.GetTypes().Single(type => type.GetCustomAttribute<BepInPlugin>() != null);
var info = pluginType.GetCustomAttribute<BepInPlugin>();
var plugin = Activator.CreateInstance(pluginType);
pluginType.GetMethod("OnEnable", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(plugin, null);
Console.WriteLine($"Loaded {info.Name} ({info.GUID}) {info.Version}");

// 2. The game tells the mods that they are loaded, and the menu builds their options.
var rainWorld = new RainWorld();
rainWorld.OnModsInit();
var options = MachineConnector.GetRegisteredOI(info.GUID);
options.Initialize();
foreach (var tab in options.Tabs)
{
    Console.WriteLine($"Options tab \"{tab.name}\":");
    foreach (var item in tab.items)
        Console.WriteLine($"  {item.GetType().Name} at {item.pos}: {(item as OpLabel)?.text ?? (item as UIconfig).cfgEntry.key}");
}

// 3. A world with one realized room, a camera, a creature, a player and a dozen rocks.
// Seeded so that each run rolls the same pebbles.
UnityEngine.Random.InitState(10);
var game = new RainWorldGame(rainWorld);
var world = new World(game, 1);
var room = new Room(game, world.abstractRooms[0]);
var camera = new RoomCamera(room);
AbstractPhysicalObject Abstract(AbstractPhysicalObject.AbstractObjectType type, int x) => new(world, type, null, new WorldCoordinate(0, x, 5, 0), game.GetNewID());
var creature = new Creature(Abstract(AbstractPhysicalObject.AbstractObjectType.Creature, 8), world);
creature.PlaceInRoom(room);
var player = new Player(Abstract(AbstractPhysicalObject.AbstractObjectType.Creature, 0), world);
player.PlaceInRoom(room);
for (int x = 2; x < 14; x++)
{
    var rock = Abstract(AbstractPhysicalObject.AbstractObjectType.Rock, x);
    rock.Realize();
    rock.realizedObject.PlaceInRoom(room);
}
// A second's worth of updates: each rock is rolled on its first one.
for (int i = 0; i < 40; i++) room.Update();
var pebbles = room.updateList.OfType<Pebble>().ToList();
Console.WriteLine($"{pebbles.Count} of 12 rocks turned into pebbles");
foreach (var pebble in pebbles)
{
    var sLeaser = new RoomCamera.SpriteLeaser(pebble, camera);
    pebble.ApplyPalette(sLeaser, camera, new RoomPalette { blackColor = new Color(0.05f, 0.05f, 0.05f) });
    pebble.DrawSprites(sLeaser, camera, 1f, Vector2.zero);
    Console.WriteLine($"Pebble {pebble.abstractPhysicalObject.ID.number}: colour {pebble.rockColor}, darkness {pebble.darkness:F2}, drawn {sLeaser.sprites[0].color}");
}

// 4. The player throws each pebble at the creature, and the room plays out what follows.
foreach (var pebble in pebbles)
{
    Console.WriteLine($"Throwing pebble {pebble.abstractPhysicalObject.ID.number}");
    var before = new HashSet<UpdatableAndDeletable>(room.updateList);
    var added = new HashSet<UpdatableAndDeletable>();
    pebble.thrownBy = player;
    pebble.HitSomething(new SharedPhysics.CollisionResult(creature, creature.mainBodyChunk), false);
    for (int i = 0; i < 2500 && !pebble.slatedForDeletion; i++)
    {
        room.Update();
        added.UnionWith(room.updateList.Where(obj => !before.Contains(obj)));
    }
    var left = added.GroupBy(obj => obj.GetType().Name).Select(group => $"{group.Key} x{group.Count()}");
    Console.WriteLine($"  {(pebble.slatedForDeletion ? "used up" : "still there")}; added: {string.Join(", ", left)}");
    Console.WriteLine($"  player at {player.mainBodyChunk.pos}, creature {(creature.dead ? "dead" : "alive")}");
}

// 5. One pebble saved and loaded back.
if (pebbles.Count > 0)
{
    string saved = pebbles[0].abstractPhysicalObject.ToString();
    Console.WriteLine($"Saved:  {saved}");
    Console.WriteLine($"Loaded: {SaveState.AbstractPhysicalObjectFromString(world, saved)}");
}
