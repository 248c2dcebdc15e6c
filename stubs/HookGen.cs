// Stand-in for the On.* hooks that HookGen generates from the game's assembly: each hooked method
// of the stand-in game runs through the handlers subscribed to its event. A handler gets an orig
// that runs the handler added before it or, at the end, the method's own body.
using System;
using RWCustom;
using UnityEngine;

namespace On
{
    internal static class Hooks
    {
        // The last handler added runs first.
        internal static T Chain<T, H>(H hooks, T orig, Func<H, T, T> bind) where T : Delegate where H : Delegate
        {
            // Handlers run only when a stub method builds its chain through here, and the chain is
            // built again on each call. The generated hooks instead detour the game's method
            // itself, so they run whoever calls it.
            if (hooks != null)
                foreach (H hook in hooks.GetInvocationList()) orig = bind(hook, orig);
            return orig;
        }
    }

    public static class RainWorld
    {
        public delegate void orig_OnModsInit(global::RainWorld self);
        public delegate void hook_OnModsInit(orig_OnModsInit orig, global::RainWorld self);
        public static event hook_OnModsInit OnModsInit;
        internal static orig_OnModsInit Chain(orig_OnModsInit orig) => Hooks.Chain(OnModsInit, orig, (hook, next) => self => hook(next, self));
    }

    public static class Rock
    {
        public delegate void orig_ctor(global::Rock self, AbstractPhysicalObject abstractPhysicalObject, World world);
        public delegate void hook_ctor(orig_ctor orig, global::Rock self, AbstractPhysicalObject abstractPhysicalObject, World world);
        public static event hook_ctor ctor;
        internal static orig_ctor Chain(orig_ctor orig) => Hooks.Chain(ctor, orig, (hook, next) => (self, apo, world) => hook(next, self, apo, world));

        public delegate void orig_Update(global::Rock self, bool eu);
        public delegate void hook_Update(orig_Update orig, global::Rock self, bool eu);
        public static event hook_Update Update;
        internal static orig_Update Chain(orig_Update orig) => Hooks.Chain(Update, orig, (hook, next) => (self, eu) => hook(next, self, eu));

        public delegate bool orig_HitSomething(global::Rock self, SharedPhysics.CollisionResult result, bool eu);
        public delegate bool hook_HitSomething(orig_HitSomething orig, global::Rock self, SharedPhysics.CollisionResult result, bool eu);
        public static event hook_HitSomething HitSomething;
        internal static orig_HitSomething Chain(orig_HitSomething orig) => Hooks.Chain(HitSomething, orig, (hook, next) => (self, result, eu) => hook(next, self, result, eu));
    }

    public static class PhysicalObject
    {
        public delegate void orig_TerrainImpact(global::PhysicalObject self, int chunk, IntVector2 direction, float speed, bool firstContact);
        public delegate void hook_TerrainImpact(orig_TerrainImpact orig, global::PhysicalObject self, int chunk, IntVector2 direction, float speed, bool firstContact);
        public static event hook_TerrainImpact TerrainImpact;
        internal static orig_TerrainImpact Chain(orig_TerrainImpact orig) => Hooks.Chain(TerrainImpact, orig, (hook, next) => (self, chunk, direction, speed, firstContact) => hook(next, self, chunk, direction, speed, firstContact));
    }

    public static class Creature
    {
        public delegate void orig_Update(global::Creature self, bool eu);
        public delegate void hook_Update(orig_Update orig, global::Creature self, bool eu);
        public static event hook_Update Update;
        internal static orig_Update Chain(orig_Update orig) => Hooks.Chain(Update, orig, (hook, next) => (self, eu) => hook(next, self, eu));
    }

    public static class Player
    {
        public delegate bool orig_GraspsCanBeCrafted(global::Player self);
        public delegate bool hook_GraspsCanBeCrafted(orig_GraspsCanBeCrafted orig, global::Player self);
        public static event hook_GraspsCanBeCrafted GraspsCanBeCrafted;
        internal static orig_GraspsCanBeCrafted Chain(orig_GraspsCanBeCrafted orig) => Hooks.Chain(GraspsCanBeCrafted, orig, (hook, next) => self => hook(next, self));
    }

    public static class Weapon
    {
        /// <summary>
        /// Only the orig delegate is declared. Unlike the generated class, there is no hook
        /// delegate or event, so no handler can be added for SetRandomSpin.
        /// </summary>
        public delegate void orig_SetRandomSpin(global::Weapon self);
    }
}

namespace On.Smoke
{
    public static class BlackHaze
    {
        public static class BigBlackHaze
        {
            public delegate void orig_DrawSprites(global::Smoke.BlackHaze.BigBlackHaze self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos);
            public delegate void hook_DrawSprites(orig_DrawSprites orig, global::Smoke.BlackHaze.BigBlackHaze self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos);
            public static event hook_DrawSprites DrawSprites;
            internal static orig_DrawSprites Chain(orig_DrawSprites orig) => Hooks.Chain(DrawSprites, orig, (hook, next) => (self, sLeaser, rCam, timeStacker, camPos) => hook(next, self, sLeaser, rCam, timeStacker, camPos));
        }

        public static class BlackHazeSegment
        {
            public delegate Color orig_MyColor(global::Smoke.BlackHaze.BlackHazeSegment self, float timeStacker);
            public delegate Color hook_MyColor(orig_MyColor orig, global::Smoke.BlackHaze.BlackHazeSegment self, float timeStacker);
            public static event hook_MyColor MyColor;
            internal static orig_MyColor Chain(orig_MyColor orig) => Hooks.Chain(MyColor, orig, (hook, next) => (self, timeStacker) => hook(next, self, timeStacker));
        }
    }
}
