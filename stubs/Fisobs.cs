// Stand-in for Fisobs, the library through which mods add item types to the game: it keeps each
// registered fisob with its sandbox unlocks, writes an object's save string, and hands a saved
// object back to its fisob when the game loads it (see SaveState).
using System.Collections.Generic;
using Fisobs.Core;
using Fisobs.Properties;
using Fisobs.Sandbox;
using UnityEngine;

namespace Fisobs.Core
{
    public static class Content
    {
        // Registered fisobs by the name of their object type.
        public static readonly Dictionary<string, Items.Fisob> fisobs = new();

        public static void Register(Items.Fisob fisob) => fisobs[fisob.Type.value] = fisob;
    }

    public abstract class Icon
    {
        public abstract int Data(AbstractPhysicalObject apo);
        public abstract Color SpriteColor(int data);
        public abstract string SpriteName(int data);
    }

    public class EntitySaveData(AbstractPhysicalObject.AbstractObjectType type, EntityID id, WorldCoordinate pos, string customData)
    {
        public AbstractPhysicalObject.AbstractObjectType Type = type;
        public EntityID ID = id;
        public WorldCoordinate Pos = pos;
        public string CustomData = customData;
    }

    public static class SaveExtensions
    {
        // Id, type, position and custom data, in the order that SaveState reads them back.
        public static string SaveToString(this AbstractPhysicalObject self, string customData) => string.Join("<oA>",
            $"{self.ID.spawner}.{self.ID.number}", self.type, $"{self.pos.room}.{self.pos.x}.{self.pos.y}.{self.pos.abstractNode}", customData);
    }
}

namespace Fisobs.Items
{
    public abstract class Fisob(AbstractPhysicalObject.AbstractObjectType type)
    {
        public AbstractPhysicalObject.AbstractObjectType Type = type;
        public Icon Icon;
        public SandboxPerformanceCost SandboxPerformanceCost;
        public List<SandboxUnlock> SandboxUnlocks = new();

        protected void RegisterUnlock(MultiplayerUnlocks.SandboxUnlockID type, MultiplayerUnlocks.SandboxUnlockID parent, int data) => SandboxUnlocks.Add(new SandboxUnlock(type, parent, data));

        public abstract AbstractPhysicalObject Parse(World world, EntitySaveData saveData, SandboxUnlock unlock);

        public abstract ItemProperties Properties(PhysicalObject forObject);
    }
}

namespace Fisobs.Properties
{
    public abstract class ItemProperties
    {
        public virtual void Throwable(Player player, ref bool throwable) { }

        public virtual void Grabability(Player player, ref Player.ObjectGrabability grabability) { }
    }
}

namespace Fisobs.Sandbox
{
    public class SandboxUnlock(MultiplayerUnlocks.SandboxUnlockID type, MultiplayerUnlocks.SandboxUnlockID parent, int data)
    {
        public MultiplayerUnlocks.SandboxUnlockID Type = type;
        public MultiplayerUnlocks.SandboxUnlockID Parent = parent;
        public int Data = data;
    }

    public record struct SandboxPerformanceCost(float Linear, float Exponential);
}
