/*
 * Defines a throwable, one-handed rock item for the Fisobs framework, with five colored sandbox
 * unlocks. The Fisob registers the type and its unlocks, and Parse rebuilds a FivePebblesAbstract
 * from the semicolon list that FivePebblesAbstract.ToString writes, with a sandbox unlock
 * overriding the hue. Realize turns the abstract object into a FivePebbles rock. Its ApplyPalette
 * maps the hue to one of five colors and a darkness, and its DrawSprites can cycle rainbow colors
 * and drives a flash sprite for blue pebbles from the per-pebble data in FivePebblesCWT. The one
 * hue value thus picks the icon color, the rock color and whether the flash can fire.
 */
using Fisobs.Core;
using Fisobs.Items;
using Fisobs.Properties;
using Fisobs.Sandbox;
using RWCustom;
using UnityEngine;

namespace FivePebbles;

/// <summary>
/// Shared by every pebble through FivePebblesFisob.Properties; lets players throw the item and hold
/// it in one hand.
/// </summary>
internal class FivePebblesProperties : ItemProperties
{
    public override void Throwable(Player player, ref bool throwable)
    {
        throwable = true;
    }

    public override void Grabability(Player player, ref Player.ObjectGrabability grabability)
    {
        grabability = Player.ObjectGrabability.OneHand;
    }
}

internal class FivePebblesFisob : Fisob
{
    /// <summary>
    /// Item type key registered under the name FivePebbles; it is passed to the base Fisob and to
    /// every FivePebblesAbstract.
    /// </summary>
    public static readonly AbstractPhysicalObject.AbstractObjectType FivePebbles = new AbstractPhysicalObject.AbstractObjectType("FivePebbles", true);
    public static readonly MultiplayerUnlocks.SandboxUnlockID RedPebble = new("RedPebble", true);
    public static readonly MultiplayerUnlocks.SandboxUnlockID OrangePebble = new("OrangePebble", true);
    public static readonly MultiplayerUnlocks.SandboxUnlockID BluePebble = new("BluePebble", true);
    public static readonly MultiplayerUnlocks.SandboxUnlockID GreenPebble = new("GreenPebble", true);
    public static readonly MultiplayerUnlocks.SandboxUnlockID YellowPebble = new("YellowPebble", true);
    private static readonly FivePebblesProperties properties = new();

    public FivePebblesFisob() : base(FivePebbles)
    {
        Icon = new FivePebblesIcon();

        SandboxPerformanceCost = new SandboxPerformanceCost(0.35f, 0f);

        // Each unlock sits under the scavenger bomb unlock. Its data value becomes the pebble's
        // hue in Parse, so 99 gives 0.99, and it picks the icon color in SpriteColor.
        RegisterUnlock(RedPebble, MultiplayerUnlocks.SandboxUnlockID.ScavengerBomb, 99);
        RegisterUnlock(OrangePebble, MultiplayerUnlocks.SandboxUnlockID.ScavengerBomb, 59);
        RegisterUnlock(BluePebble, MultiplayerUnlocks.SandboxUnlockID.ScavengerBomb, 19);
        RegisterUnlock(GreenPebble, MultiplayerUnlocks.SandboxUnlockID.ScavengerBomb, 79);
        RegisterUnlock(YellowPebble, MultiplayerUnlocks.SandboxUnlockID.ScavengerBomb, 39);
    }

    public override AbstractPhysicalObject Parse(World world, EntitySaveData saveData, SandboxUnlock? unlock)
    {
        // We need an array of exactly 5 items
        var values = saveData.CustomData.Split(';');
        // With fewer than five fields, the code falls back to an array of five nulls; TryParse
        // fails on each, so every field takes its default below.
        if (values.Length < 5)
        {
            values = new string[5];
        }

        // First, let's load our essential data which we will always set
        // Important: EntityID must always be set

        var abstractPebble = new FivePebblesAbstract(world, saveData.Pos, saveData.ID)
        {
            hue = float.TryParse(values[0], out float hue) ? hue : 0f,
            saturation = float.TryParse(values[1], out float saturation) ? saturation : 1f,
            scaleX = float.TryParse(values[2], out float scaleX) ? scaleX : 1f,
            scaleY = float.TryParse(values[3], out float scaleY) ? scaleY : 1f,
            damage = float.TryParse(values[4], out float damage) ? damage : 0f,
        };

        // A sandbox spawn replaces the saved hue with the unlock data divided by 100, so the
        // orange unlock's 59 becomes 0.59, which ApplyPalette turns into color index 2.
        if (unlock is SandboxUnlock su)
        {
            abstractPebble.hue = su.Data / 100f;

            // Data of 0 also enlarges the pebble by adding 0.2 to both scales.
            if (su.Data == 0)
            {
                abstractPebble.scaleX += 0.2f;
                abstractPebble.scaleY += 0.2f;
            }
        }

        return abstractPebble;
    }

    public override ItemProperties Properties(PhysicalObject forObject)
    {
        return properties;
    }

    public class FivePebblesIcon : Icon
    {
        public override int Data(AbstractPhysicalObject apo)
        {
            // Reverses the sandbox mapping in Parse: hue 0.59 rounds back to 59, which SpriteColor
            // then matches. Objects that are not pebbles get 0.
            return apo is FivePebblesAbstract pebble ? Mathf.RoundToInt(pebble.hue * 100f) : 0;
        }

        public override Color SpriteColor(int data)
        {
            // Only the five unlock values are matched; any other data falls back to blue.
            switch (data)
            {
                case 19:
                    return Color.blue;
                case 39:
                    return Color.yellow;
                case 59:
                    return Color.Lerp(Color.yellow, Color.red, 0.5f);
                case 79:
                    return Color.green;
                case 99:
                    return Color.red;
                default:
                    return Color.blue;
            }
        }

        public override string SpriteName(int data)
        {
            return "icon_FivePebbles";
        }
    }
}

public class FivePebblesAbstract : AbstractPhysicalObject
{
    public float hue;
    public float saturation;
    public float scaleX;
    public float scaleY;
    public float damage;

    /// <summary>
    /// These defaults hold for pebbles built without Parse; Parse sets all five fields itself.
    /// </summary>
    public FivePebblesAbstract(World world, WorldCoordinate pos, EntityID ID) : base(world, FivePebblesFisob.FivePebbles, null, pos, ID)
    {
        scaleX = 1f;
        scaleY = 1f;
        saturation = 0.5f;
        hue = 0f;
    }

    public override void Realize()
    {
        base.Realize();
        // Creates the rock at the middle of the abstract position's tile, and only when no
        // realized object exists yet.
        realizedObject ??= new FivePebbles(this, Room.realizedRoom.MiddleOfTile(pos.Tile), Vector2.zero);
    }

    public override string ToString()
    {
        // Writes the five fields in the exact order Parse reads them back, so changing the order
        // or the separator breaks loading.
        return this.SaveToString($"{hue};{saturation};{scaleX};{scaleY};{damage}");
    }
}

/// <summary>
/// Rock subclass whose color comes from the abstract hue. It draws three sprites: the pebble, a
/// one-triangle mesh, and a flash sprite kept in the Water container.
/// </summary>
public class FivePebbles : Rock
{
    public FivePebblesAbstract Abstr { get; }

    public float rotation;
    public float lastRotation;
    public float rotationSpeed;
    public float lastDarkness = -1f;
    public float rotVel;
    public float darkness;
    public Vector2 lastFlickerDir;
    public Vector2 flickerDir;
    public float lastFlashAlpha;
    public float flashAlpha;
    public float lastFlashRad;
    public float flashRad;
    public Color Orange = Color.Lerp(Color.yellow, Color.red, 0.5f);
    private Color blackColor;
    public Color rockColor;
    private static float Rand => Random.value;
    private readonly float rotationOffset;

    public FivePebbles(FivePebblesAbstract abstr, Vector2 pos, Vector2 vel) : base(abstr, abstr.world)
    {
        Abstr = abstr;
        // One body chunk of radius 8 and mass 0.12 at the middle of the abstract tile; with a
        // single chunk there are no connections.
        bodyChunks = new BodyChunk[]
        {
            new BodyChunk(this, 0, abstractPhysicalObject.Room.realizedRoom.MiddleOfTile(abstractPhysicalObject.pos.Tile), 8f, 0.12f)
        };

        // Setting lastPos to pos keeps the first interpolated frame from drawing a jump.
        bodyChunks[0].lastPos = bodyChunks[0].pos;

        bodyChunkConnections = new BodyChunkConnection[0];

        airFriction = 0.999f;

        gravity = 0.9f;

        bounce = 0.4f;

        surfaceFriction = 0.4f;

        collisionLayer = 2; // 2: player - 1: default

        waterFriction = 0.98f;

        buoyancy = 0.4f;

        tailPos = firstChunk.pos;
        GoThroughFloors = false;
    }

    public override void PlaceInRoom(Room placeRoom)
    {
        base.PlaceInRoom(placeRoom);
        Vector2 offset = placeRoom.MiddleOfTile(abstractPhysicalObject.pos);
        // The zero vector times 20 adds nothing, so the chunk lands exactly on the tile middle;
        // NewRoom follows once the position is set.
        bodyChunks[0].HardSetPosition(new Vector2(0, 0) * 20f + offset);
        NewRoom(placeRoom);
    }

    public override void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
    {
        sLeaser.sprites = new FSprite[3];
        // Seeding from the entity ID picks the same sprite, Pebble1 to Pebble14, for a given
        // pebble every time. Restoring the saved state keeps this seeding from disturbing the
        // global random sequence.
        Random.State state = Random.state;
        Random.InitState(abstractPhysicalObject.ID.RandomSeed);
        sLeaser.sprites[0] = new FSprite("Pebble" + Random.Range(1, 15), true);
        Random.state = state;
        TriangleMesh.Triangle[] tris = new TriangleMesh.Triangle[]
        {
            new TriangleMesh.Triangle(0, 1, 2)
        };
        var triangleMesh = new TriangleMesh("Futile_White", tris, false, false);

        sLeaser.sprites[1] = triangleMesh;
        // Flash sprite; it starts at scale 2.5 and is then either hidden or driven by
        // HandleBluePebbleFlash each frame.
        sLeaser.sprites[2] = new FSprite("Futile_White", true);
        sLeaser.sprites[2].scale = 2.5f;
        AddToContainer(sLeaser, rCam, null);
    }

    public override void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
    {
        base.DrawSprites(sLeaser, rCam, timeStacker, camPos);
        // Interpolates between lastLastPos and pos by timeStacker, for smooth drawing between
        // physics ticks.
        Vector2 drawPos = Vector2.Lerp(firstChunk.lastLastPos, firstChunk.pos, timeStacker);

        var data = this.getData();

        // funny rainbow mode demonstration thingy that is shocking™ visually and is semi resource intensive
        if (ModOptions.RainbowMode.Value)
        {
            // rotation advances once per sprite, so by three per draw, and wraps from 360 to 0.
            // The range is split into five bands 72 wide, each blending one color into the next.
            // For example, rotation 100 falls in the orange band and is blended 28/72, about 0.39,
            // toward yellow.
            foreach (FSprite sprite in sLeaser.sprites)
            {
                if (rotation >= 360f)
                {
                    rotation = 0f;
                }
                rotation++;
                Color bandColor, nextColor;
                if (rotation < 360f / 5f)
                {
                    bandColor = Color.red;
                    nextColor = Orange;
                }
                else if (rotation < 360f / 5f * 2f)
                {
                    bandColor = Orange;
                    nextColor = Color.yellow;
                }
                else if (rotation < 360f / 5f * 3f)
                {
                    bandColor = Color.yellow;
                    nextColor = Color.green;
                }
                else if (rotation < 360f / 5f * 4f)
                {
                    bandColor = Color.green;
                    nextColor = Color.blue;
                }
                else
                {
                    bandColor = Color.blue;
                    nextColor = Color.red;
                }
                // The flash sprite stays white, as in ApplyPalette; only the other two sprites
                // cycle.
                if (sprite == sLeaser.sprites[2]) sprite.color = new Color(1f, 1f, 1f);
                else sprite.color = Color.Lerp(bandColor, nextColor, rotation % (360f / 5f) / (360f / 5f));
            }
        }

        // Runs every frame whether or not rainbow mode is on, so the flash sprite is always either
        // driven or reset.
        HandleBluePebbleFlash(sLeaser, rCam, timeStacker, camPos, drawPos, data);
    }

    private void HandleBluePebbleFlash(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos, Vector2 drawPos, FivePebblesCWT.Data data)
    {
        // Fires only while the rock is blue and the shared timer is above 3; otherwise the else
        // branch hides the flash.
        if (rockColor == Color.blue && data.timer > 3)
        {
            Debug.Log("Should Fire!");
            lastFlickerDir = flickerDir;
            // Each frame picks a random offset up to 50 times lightIntensity, an alpha up to
            // lightIntensity, and a radius up to 800 times it. Pow with 0.3 pushes both alpha and
            // radius toward the top: with intensity 1 and a roll of 0.5, alpha is about 0.81.
            flickerDir = Custom.DegToVec(Random.value * 360f) * 50f * data.lightIntensity;
            lastFlashAlpha = flashAlpha;
            flashAlpha = Mathf.Pow(Random.value, 0.3f) * data.lightIntensity;
            lastFlashRad = flashRad;
            flashRad = Mathf.Pow(Random.value, 0.3f) * data.lightIntensity * 50f * 16f;
            Debug.Log(data.lightIntensity);
            Debug.Log(flickerDir);
            Debug.Log(flashAlpha);
            Debug.Log(flashRad);
            Debug.Log(sLeaser.sprites[2].shader.name);
            Debug.Log(sLeaser.sprites[2].alpha);
            sLeaser.sprites[2].shader = rCam.room.game.rainWorld.Shaders["FlareBomb"];
            sLeaser.sprites[2].x = drawPos.x - camPos.x + Mathf.Lerp(lastFlickerDir.x, flickerDir.x, timeStacker);
            sLeaser.sprites[2].y = drawPos.y - camPos.y + Mathf.Lerp(lastFlickerDir.y, flickerDir.y, timeStacker);
            // Scale is the radius divided by 16, undoing the 16 factor in flashRad; old and new
            // values are lerped by timeStacker.
            sLeaser.sprites[2].scale = Mathf.Lerp(lastFlashRad, flashRad, timeStacker) / 16f;
            sLeaser.sprites[2].alpha = Mathf.Lerp(lastFlashAlpha, flashAlpha, timeStacker);
        }
        else
        {
            // Restores the basic shader and default scale, and hides the flash with alpha 0.
            sLeaser.sprites[2].shader = rCam.room.game.rainWorld.Shaders["Basic"];
            sLeaser.sprites[2].scale = 2.5f;
            sLeaser.sprites[2].alpha = 0f;
        }
    }

    public override void ApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette)
    {
        // Hue times 5, truncated, picks one of five colors, and the position within each fifth
        // sets darkness. Hue 0.59 gives index 2 (orange) and darkness 0.59 % 0.2 * 5 = 0.95, so
        // the color sits 5% toward palette black. Hue 0 gives darkness 0, which is fully palette
        // black. An index of 5 or more matches no branch and keeps the previous rockColor.
        int colorIndex = (int)Mathf.Min(Abstr.hue * 5f);
        darkness = Abstr.hue % 0.2f * 5f;

        if (colorIndex == 0) rockColor = Color.blue;
        if (colorIndex == 1) rockColor = Color.yellow;
        if (colorIndex == 2) rockColor = Orange;
        if (colorIndex == 3) rockColor = Color.green;
        if (colorIndex == 4) rockColor = Color.red;

        color = Color.Lerp(rockColor, palette.blackColor, 1f - darkness);

        foreach (FSprite sprite in sLeaser.sprites)
        {
            if (sprite == sLeaser.sprites[2]) sprite.color = new Color(1f, 1f, 1f);
            else sprite.color = color;
        }
    }

    public override void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContainer)
    {
        // Falls back to the Items container. Sprite 1 is added before sprite 0, so the pebble
        // draws over the mesh, and the flash always goes to Water whatever newContainer is.
        newContainer ??= rCam.ReturnFContainer("Items");
        newContainer.AddChild(sLeaser.sprites[1]);
        newContainer.AddChild(sLeaser.sprites[0]);
        rCam.ReturnFContainer("Water").AddChild(sLeaser.sprites[2]);
    }
}
