// Stand-in for the game's own classes that the mod uses, with RWCustom and Smoke: a world of rooms
// that hold and update their objects, the objects the mod touches, and effect objects that keep
// what they are given. No physics, renderer or sound engine: the host calls TerrainImpact,
// HitSomething and the drawing calls as the game would.
using System;
using System.Collections.Generic;
using Fisobs.Core;
using RWCustom;
using UnityEngine;

public class ExtEnum<T>(string value, bool register = false)
{
    public readonly string value = value;
    public override string ToString() => value;
}

public class SoundID(string value, bool register = false) : ExtEnum<SoundID>(value, register)
{
    public static readonly SoundID Bomb_Explode = new("Bomb_Explode");
    public static readonly SoundID Hazer_Squirt_Smoke_LOOP = new("Hazer_Squirt_Smoke_LOOP");
    public static readonly SoundID Death_Lightning_Spark_Object = new("Death_Lightning_Spark_Object");
    public static readonly SoundID Snail_Pop = new("Snail_Pop");
}

public class MultiplayerUnlocks
{
    public class SandboxUnlockID(string value, bool register = false) : ExtEnum<SandboxUnlockID>(value, register)
    {
        public static readonly SandboxUnlockID ScavengerBomb = new("ScavengerBomb");
    }
}

public class RainWorld
{
    public Dictionary<string, FShader> Shaders = new() { ["Basic"] = FShader.Basic, ["FlareBomb"] = new FShader("FlareBomb") };

    // Called once the mods are loaded.
    public void OnModsInit() => On.RainWorld.Chain(self => { })(this);
}

public class RainWorldGame(RainWorld rainWorld)
{
    public RainWorld rainWorld = rainWorld;
    private int nextID;

    public EntityID GetNewID() => new(-1, ++nextID);
}

public class World
{
    public RainWorldGame game;
    public AbstractRoom[] abstractRooms;

    public World(RainWorldGame game, int roomCount)
    {
        this.game = game;
        abstractRooms = new AbstractRoom[roomCount];
        for (int i = 0; i < roomCount; i++) abstractRooms[i] = new AbstractRoom(this, i);
    }
}

public class AbstractRoom(World world, int index)
{
    public World world = world;
    public int index = index;
    public Room realizedRoom;
    // What the room holds while it is not realized, and what it realizes again on a revisit.
    public List<AbstractPhysicalObject> entities = new();

    public void AddEntity(AbstractPhysicalObject entity) => entities.Add(entity);

    public void RemoveEntity(AbstractPhysicalObject entity) => entities.Remove(entity);
}

public record struct EntityID(int spawner, int number)
{
    public int RandomSeed => number;
}

public record struct WorldCoordinate(int room, int x, int y, int abstractNode)
{
    public IntVector2 Tile => new(x, y);
}

public class Room
{
    public RainWorldGame game;
    public World world;
    public AbstractRoom abstractRoom;
    public List<UpdatableAndDeletable> updateList = new();
    public List<PhysicalObject>[] physicalObjects = { new(), new(), new() };

    public Room(RainWorldGame game, AbstractRoom abstractRoom)
    {
        this.game = game;
        this.abstractRoom = abstractRoom;
        world = abstractRoom.world;
        abstractRoom.realizedRoom = this;
    }

    public void AddObject(UpdatableAndDeletable obj)
    {
        obj.room = this;
        updateList.Add(obj);
        if (obj is PhysicalObject physicalObject) physicalObjects[physicalObject.collisionLayer].Add(physicalObject);
    }

    // Objects added during an update get their first update on the next one.
    public void Update()
    {
        // Every object is updated with eu false, while the game alternates that flag from one
        // update to the next.
        foreach (var obj in updateList.ToArray())
            if (!obj.slatedForDeletion) obj.Update(false);
        updateList.RemoveAll(obj => obj.slatedForDeletion);
        foreach (var layer in physicalObjects) layer.RemoveAll(obj => obj.slatedForDeletion);
    }

    public Vector2 MiddleOfTile(IntVector2 tile) => new(tile.x * 20f + 10f, tile.y * 20f + 10f);

    public Vector2 MiddleOfTile(WorldCoordinate pos) => MiddleOfTile(pos.Tile);

    public IntVector2 GetTilePosition(Vector2 pos) => new((int)Math.Floor(pos.x / 20f), (int)Math.Floor(pos.y / 20f));

    /// <summary>
    /// Only writes a log line with the sound and its position; the game plays the sound in the
    /// room.
    /// </summary>
    public void PlaySound(SoundID soundId, Vector2 pos) => Debug.Log($"Sound: {soundId} at {pos}");
}

public class UpdatableAndDeletable
{
    public Room room;
    public bool slatedForDeletion;

    public virtual void Update(bool eu) { }

    public virtual void Destroy() => slatedForDeletion = true;
}

public class AbstractPhysicalObject(World world, AbstractPhysicalObject.AbstractObjectType type, PhysicalObject realizedObject, WorldCoordinate pos, EntityID ID)
{
    public World world = world;
    public AbstractObjectType type = type;
    public PhysicalObject realizedObject = realizedObject;
    public WorldCoordinate pos = pos;
    public EntityID ID = ID;

    public AbstractRoom Room => world.abstractRooms[pos.room];

    public virtual void Realize()
    {
        // Only rocks get a realized object here, and only while none is set yet. For any other
        // type, realizedObject stays null, unlike the game, which builds an object for each of its
        // own types.
        if (realizedObject == null && type == AbstractObjectType.Rock) realizedObject = new Rock(this, world);
    }

    public class AbstractObjectType(string value, bool register = false) : ExtEnum<AbstractObjectType>(value, register)
    {
        public static readonly AbstractObjectType Rock = new("Rock");
        public static readonly AbstractObjectType Creature = new("Creature");
    }
}

public static class SaveState
{
    // Reads what SaveToString wrote and hands it to the fisob registered for its type.
    public static AbstractPhysicalObject AbstractPhysicalObjectFromString(World world, string objString)
    {
        string[] parts = objString.Split(new[] { "<oA>" }, StringSplitOptions.None);
        int[] id = Array.ConvertAll(parts[0].Split('.'), int.Parse), pos = Array.ConvertAll(parts[2].Split('.'), int.Parse);
        // A type that was never passed to Content.Register throws KeyNotFoundException here, while
        // the game reads its own object types itself. The sandbox unlock handed to Parse is always
        // null.
        var fisob = Content.fisobs[parts[1]];
        return fisob.Parse(world, new EntitySaveData(fisob.Type, new EntityID(id[0], id[1]), new WorldCoordinate(pos[0], pos[1], pos[2], pos[3]), parts[3]), null);
    }
}

public class BodyChunk(PhysicalObject owner, int index, Vector2 pos, float rad, float mass)
{
    public PhysicalObject owner = owner;
    public Vector2 pos = pos, lastPos, lastLastPos, vel;
    public float rad = rad, mass = mass;

    public void HardSetPosition(Vector2 newPos) => pos = lastPos = lastLastPos = newPos;
}

public class BodyChunkConnection;

public class PhysicalObject(AbstractPhysicalObject abstractPhysicalObject) : UpdatableAndDeletable
{
    public AbstractPhysicalObject abstractPhysicalObject = abstractPhysicalObject;
    public BodyChunk[] bodyChunks;
    public BodyChunkConnection[] bodyChunkConnections;
    public float airFriction, gravity, bounce, surfaceFriction, waterFriction, buoyancy;
    public int collisionLayer;
    public bool GoThroughFloors;

    public BodyChunk firstChunk => bodyChunks[0];

    public float TotalMass
    {
        get
        {
            float mass = 0f;
            foreach (var chunk in bodyChunks) mass += chunk.mass;
            return mass;
        }
    }

    public virtual void PlaceInRoom(Room placeRoom)
    {
        placeRoom.AddObject(this);
        foreach (var chunk in bodyChunks) chunk.HardSetPosition(placeRoom.MiddleOfTile(abstractPhysicalObject.pos));
    }

    public void NewRoom(Room newRoom) { }

    public void TerrainImpact(int chunk, IntVector2 direction, float speed, bool firstContact) =>
        On.PhysicalObject.Chain((self, c, d, s, f) => { })(this, chunk, direction, speed, firstContact);
}

public class PlayerCarryableItem(AbstractPhysicalObject abstractPhysicalObject) : PhysicalObject(abstractPhysicalObject)
{
    public int blink;
}

public class Weapon(AbstractPhysicalObject abstractPhysicalObject, World world) : PlayerCarryableItem(abstractPhysicalObject)
{
    public Creature thrownBy;
    public float rotationSpeed;
}

public class Rock : Weapon, IDrawable
{
    public Vector2 tailPos;
    public Color color;
    public ChunkDynamicSoundLoop soundLoop;

    public Rock(AbstractPhysicalObject abstractPhysicalObject, World world) : base(abstractPhysicalObject, world)
    {
        On.Rock.Chain((self, apo, w) => self.bodyChunks = new[] { new BodyChunk(self, 0, Vector2.zero, 5f, 0.07f) })(this, abstractPhysicalObject, world);
    }

    public override void Update(bool eu) => On.Rock.Chain((self, e) => base.Update(e))(this, eu);

    // A hit lands only on an object; what it does to that object is left to the host.
    public bool HitSomething(SharedPhysics.CollisionResult result, bool eu) => On.Rock.Chain((self, r, e) => r.obj != null)(this, result, eu);

    public virtual void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
    {
        sLeaser.sprites = new[] { new FSprite("Pebble1") };
        AddToContainer(sLeaser, rCam, null);
    }

    public virtual void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
    {
        Vector2 pos = Vector2.Lerp(firstChunk.lastPos, firstChunk.pos, timeStacker) - camPos;
        sLeaser.sprites[0].x = pos.x;
        sLeaser.sprites[0].y = pos.y;
    }

    public virtual void ApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette)
    {
        color = palette.blackColor;
        sLeaser.sprites[0].color = color;
    }

    public virtual void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContainer)
    {
        newContainer ??= rCam.ReturnFContainer("Items");
        foreach (var sprite in sLeaser.sprites) newContainer.AddChild(sprite);
    }
}

public class Creature : PhysicalObject
{
    public bool dead;
    public Grasp[] grasps;

    public Creature(AbstractPhysicalObject abstractPhysicalObject, World world) : base(abstractPhysicalObject)
    {
        bodyChunks = new[] { new BodyChunk(this, 0, Vector2.zero, 10f, 1f) };
    }

    public BodyChunk mainBodyChunk => bodyChunks[0];

    /// <summary>
    /// Only sets the flag; the game's Die does more than mark the creature dead.
    /// </summary>
    public void Die() => dead = true;

    public override void Update(bool eu) => On.Creature.Chain((self, e) => base.Update(e))(this, eu);

    public class Grasp(Creature grabber, PhysicalObject grabbed)
    {
        public Creature grabber = grabber;
        public PhysicalObject grabbed = grabbed;
    }
}

public class Player : Creature
{
    public InputPackage[] input = new InputPackage[10];
    public int swallowAndRegurgitateCounter;

    public Player(AbstractPhysicalObject abstractPhysicalObject, World world) : base(abstractPhysicalObject, world)
    {
        grasps = new Grasp[2];
    }

    /// <summary>
    /// With no handlers this returns false whatever the player holds, while the game's method looks
    /// at what the grasps hold.
    /// </summary>
    public bool GraspsCanBeCrafted() => On.Player.Chain(self => false)(this);

    public struct InputPackage
    {
        public int y;
    }

    public enum ObjectGrabability { OneHand }
}

public static class SharedPhysics
{
    public struct CollisionResult(PhysicalObject obj, BodyChunk chunk)
    {
        public PhysicalObject obj = obj;
        public BodyChunk chunk = chunk;
    }
}

public interface IDrawable
{
    void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam);
    void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos);
    void ApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette);
    void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContainer);
}

public struct RoomPalette
{
    public Color blackColor;
}

public class RoomCamera(Room room)
{
    public Room room = room;
    private readonly Dictionary<string, FContainer> containers = new();

    public FContainer ReturnFContainer(string layerName) => containers.TryGetValue(layerName, out var container) ? container : containers[layerName] = new FContainer();

    public class SpriteLeaser
    {
        public FSprite[] sprites;

        public SpriteLeaser(IDrawable obj, RoomCamera rCam) => obj.InitiateSprites(this, rCam);
    }
}

public class ChunkDynamicSoundLoop(BodyChunk chunk)
{
    public BodyChunk chunk = chunk;
    public SoundID sound;
    public float Volume, Pitch;

    // Would play the loop at its volume and pitch; there is no sound engine.
    public void Update() { }
}

public class LightSource(Vector2 initPos, bool environmentalLight, Color color, UpdatableAndDeletable tiedToObject) : UpdatableAndDeletable
{
    public Color color = color;
    public UpdatableAndDeletable tiedToObject = tiedToObject;
    public Vector2 setPos = initPos;
    public float setAlpha, setRad, affectedByPaletteDarkness;
}

public class CosmeticSprite(Vector2 pos) : UpdatableAndDeletable
{
    public Vector2 pos = pos;
}

public class Explosion(Room room, PhysicalObject sourceObject, Vector2 pos, int lifeTime, float rad, float force, float damage, float stun, float deafen, Creature killTagHolder, float killTagHolderDmgFactor, float minStun, float backgroundNoise) : CosmeticSprite(pos)
{
    public PhysicalObject sourceObject = sourceObject;
    public float rad = rad, damage = damage;
    public Creature killTagHolder = killTagHolder;

    public class ExplosionLight(Vector2 pos, float rad, float alpha, int lifeTime, Color lightColor) : CosmeticSprite(pos)
    {
        public float rad = rad;
        public Color color = lightColor;
    }
}

public class ExplosionSpikes(Room room, Vector2 pos, int spikes, float innerRad, float lifeTime, float width, float length, Color color) : CosmeticSprite(pos)
{
    public Color color = color;
}

public class SootMark(Room room, Vector2 pos, float size, bool bigSprite) : CosmeticSprite(pos)
{
    public float size = size;
}

public class ShockWave(Vector2 pos, float size, float intensity, int lifeTime, bool highLayer) : CosmeticSprite(pos)
{
    public float size = size;
}

public class Spark(Vector2 pos, Vector2 vel, Color color, object lizard, int standardLifeTime, int exceptionalLifeTime) : CosmeticSprite(pos)
{
    public Vector2 vel = vel;
    public Color color = color;
}

public class WaterDrip(Vector2 pos, Vector2 vel, bool waterColor) : CosmeticSprite(pos)
{
    public Vector2 vel = vel;
}

namespace RWCustom
{
    public record struct IntVector2(int x, int y);

    public static class Custom
    {
        public static Vector2 DegToVec(float deg) => new((float)Math.Sin(deg * Math.PI / 180.0), (float)Math.Cos(deg * Math.PI / 180.0));

        public static bool DistLess(Vector2 a, Vector2 b, float dist) => (a - b).magnitude < dist;
    }
}

namespace Smoke
{
    public class SmokeSystem : UpdatableAndDeletable
    {
        public Vector2 pos;

        public SmokeSystem(Room room, Vector2 pos)
        {
            this.room = room;
            this.pos = pos;
        }

        public void MoveTo(Vector2 newPos, bool eu) => pos = newPos;
    }

    // A particle of a smoke system: it ages on each update and goes away at the end of its life.
    public class SmokeSystemParticle : UpdatableAndDeletable
    {
        public SmokeSystem owner;
        public Vector2 pos, vel;
        public float rad, power;
        public int age, lifeTime;

        public override void Update(bool eu)
        {
            if (++age > lifeTime) Destroy();
        }

        // From grey when new to black at the end of the ramp.
        public Color BlackHazeColor(float f) => Color.Lerp(new Color(0.3f, 0.3f, 0.3f), new Color(0f, 0f, 0f), f);
    }

    public class BlackHaze(Room room, Vector2 pos) : SmokeSystem(room, pos)
    {
        public void EmitSmoke(Vector2 vel, float power) =>
            room.AddObject(new BlackHazeSegment { owner = this, pos = pos, vel = vel, power = power, rad = 20f + 40f * power, lifeTime = 40 });

        public void EmitBigSmoke(float power) =>
            room.AddObject(new BigBlackHaze { owner = this, pos = pos, power = power, rad = 60f + 120f * power, lifeTime = 120 });

        public class BlackHazeSegment : SmokeSystemParticle
        {
            public Color MyColor(float timeStacker) =>
                On.Smoke.BlackHaze.BlackHazeSegment.Chain((self, t) => self.BlackHazeColor(Mathf.InverseLerp(1f, 5f + 15f * self.power, self.age + t)))(this, timeStacker);
        }

        public class BigBlackHaze : SmokeSystemParticle, IDrawable
        {
            public void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
            {
                sLeaser.sprites = new[] { new FSprite("Futile_Smoke") };
                AddToContainer(sLeaser, rCam, null);
            }

            public void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos) =>
                On.Smoke.BlackHaze.BigBlackHaze.Chain((self, s, c, t, cp) =>
                {
                    s.sprites[0].x = self.pos.x - cp.x;
                    s.sprites[0].y = self.pos.y - cp.y;
                    s.sprites[0].color = self.BlackHazeColor((self.age + t) / self.lifeTime);
                })(this, sLeaser, rCam, timeStacker, camPos);

            public void ApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette) { }

            public void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContainer) =>
                (newContainer ?? rCam.ReturnFContainer("Foreground")).AddChild(sLeaser.sprites[0]);
        }
    }
}
