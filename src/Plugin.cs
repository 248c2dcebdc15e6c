/*
 * Turns a share of ordinary rocks into FivePebbles and drives their effects through the Rain World
 * hooks registered in OnEnable. Each Rock is recorded when constructed, and on its first Update it
 * may be swapped for a new pebble according to the PebbleChance option. Hits and hard terrain
 * impacts call startFuse, which sets a countdown in the pebble's FivePebblesCWT data.
 * FivePebblesBlow runs on every Update: it ticks that fuse and, while the fuse sits in 1..3, calls
 * FivePebblesEffect, which picks an effect by rockColor. Destroy resets fuse and timer and spends
 * one usage, and the pebble is removed once usage drops below zero.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Smoke;
using RWCustom;
using UnityEngine;

namespace FivePebbles 
{
	[BepInEx.BepInPlugin(MOD_ID, MOD_NAME, MOD_VERSION)]
	public partial class Plugin : BepInEx.BaseUnityPlugin
	{
		/// <summary>
		/// Weak set of rocks that have been built but not yet updated; entries don't keep a rock
		/// alive, and Rock_Update removes each one on its first update.
		/// </summary>
		public static ConditionalWeakTable<Rock, Rock> FivePebbleCandidates = new ConditionalWeakTable<Rock, Rock>();
		/// <summary>
		/// Weak set of the BlackHaze systems made by green pebbles, so BlackHazeSegment_MyColor can
		/// tint only those and leave other haze alone.
		/// </summary>
		public static ConditionalWeakTable<SmokeSystem, SmokeSystem> PoisonSmoke = new ConditionalWeakTable<SmokeSystem, SmokeSystem>();

		private const string MOD_ID = "fivepebblles";
		private const string MOD_NAME = "Five *Pebbles*";
		private const string MOD_VERSION = "1.0.1";


		public static ModOptions OptionInterface;
		public static int allocatedPoison;



		private void OnEnable()
		{
            Fisobs.Core.Content.Register(new FivePebblesFisob());
            OptionInterface = new ModOptions(this, Logger);
			On.RainWorld.OnModsInit += RainWorld_OnModsInit;
			On.Rock.ctor += Rock_ctor;
			On.Rock.Update += Rock_Update;
			On.Rock.HitSomething += Rock_HitSomething;
			On.PhysicalObject.TerrainImpact += PhysicalObject_TerrainImpact;
			On.Creature.Update += Creature_Update;
			On.Smoke.BlackHaze.BigBlackHaze.DrawSprites += BigBlackHaze_DrawSprites;
			On.Smoke.BlackHaze.BlackHazeSegment.MyColor += BlackHazeSegment_MyColor;
			On.Player.GraspsCanBeCrafted += Player_GraspsCanBeCrafted;
		}

        private void RainWorld_OnModsInit(On.RainWorld.orig_OnModsInit orig, RainWorld self)
        {
            // Vanilla mod init runs first, then the options interface is registered under MOD_ID.
            orig(self);

            MachineConnector.SetRegisteredOI(MOD_ID, OptionInterface);
        }


        private Color BlackHazeSegment_MyColor(On.Smoke.BlackHaze.BlackHazeSegment.orig_MyColor orig, Smoke.BlackHaze.BlackHazeSegment self, float timeStacker)
		{
			if (PoisonSmoke.TryGetValue(self.owner, out _))
			{
				// Lerp at 0.8 keeps 80% of the vanilla age-based haze colour and mixes in 20% dark
				// green; the age term maps 1 to 5+15*power ticks onto 0..1.
				return Color.Lerp(new Color(0, 0.25f, 0.08f), self.BlackHazeColor(Mathf.InverseLerp(1f, 5f + 15f * self.power, self.age + timeStacker)), 0.8f);
			}
			return orig(self, timeStacker);
		}

		private bool Player_GraspsCanBeCrafted(On.Player.orig_GraspsCanBeCrafted orig, Player self)
		{
			// The fuse shortcut needs both hands full, up held on the current input, and a
			// FivePebbles in each hand.
			if (self.grasps[0] != null && self.grasps[1] != null)
			{
				if (self.input[0].y == 1)
				{
					if (self.grasps[0].grabbed is FivePebbles pebble0 && self.grasps[1].grabbed is FivePebbles pebble1)
					{
						if (!ModOptions.DisableFuse.Value)
						{
							// prevents spamming pressing of craft to send special pebbles.
							if (pebble0.rockColor == pebble0.Orange)
							{
                                // While the counter is at or below 85 this returns true and the
                                // hold continues; past 85 it arms the orange pebble with fuse 2
                                // (inside the 1..3 firing window), resets the counter and reports
                                // the grasps as not craftable.
                                if (self.swallowAndRegurgitateCounter > 85)
                                {
                                    FivePebblesCWT.getData(pebble0).fuse = 2;
                                    self.swallowAndRegurgitateCounter = 0;
                                    return false;
                                }
                                return true;
                            }
							else if (pebble1.rockColor == pebble1.Orange)
							{
                                // Only reached when the first pebble isn't orange, so with two
                                // orange pebbles only the first one is armed.
                                if (self.swallowAndRegurgitateCounter > 85) 
                                {
                                    FivePebblesCWT.getData(pebble1).fuse = 2;
                                    self.swallowAndRegurgitateCounter = 0;
                                    return false;
                                }
                                return true;
                            }
						}
					}
				}
			}
			return orig(self);
		}

        private void Creature_Update(On.Creature.orig_Update orig, Creature self, bool eu)
        {
			// PoisonCreatures runs before the vanilla creature update on every tick.
			PoisonCreatures(self);
            orig(self, eu);
        }

		private void PhysicalObject_TerrainImpact(On.PhysicalObject.orig_TerrainImpact orig, PhysicalObject self, int chunk, IntVector2 direction, float speed, bool firstContact)
        {
            orig(self, chunk, direction, speed, firstContact);
            if (self is FivePebbles pebble)
            {
				// Only the first contact of an impact faster than 13 can light the fuse.
				if (speed > 13f & firstContact)
				{
					startFuse(pebble);
				}
            }
        }

		static void startFuse(FivePebbles self)
        {
			var data = FivePebblesCWT.getData(self);
			// A negative timer means the pebble is idle; while an effect's timer is still running,
			// new hits don't re-arm it.
			if(data.timer < 0)
            {
				// Example: darkness 0.1 gives 180^1.0 = 180, so the fuse is a random whole number
				// from 0 to 539 ticks; a roll of 0 is below 1 and just counts down without firing.
				int fuse = (int)(UnityEngine.Random.value * 3 * Mathf.Pow(180, 1.1f - self.darkness));
				data.fuse = fuse;
				UnityEngine.Debug.Log(self.darkness);
				UnityEngine.Debug.Log("Fuse: " + fuse);
            }
        }

		private bool Rock_HitSomething(On.Rock.orig_HitSomething orig, Rock self, SharedPhysics.CollisionResult result, bool eu)
        {
			// With no hit object this returns false without calling orig, and no fuse is started.
			if (result.obj == null)
			{
				return false;
			}

			if (self is FivePebbles pebble)
			{
				startFuse(pebble);
			}
			return orig(self, result, eu);
		}

        bool FivePebblesEffect(FivePebbles self)
        {
			var data = FivePebblesCWT.getData(self);
			// The red effect fires once (explosion, soot, lights, spikes, shock wave and sound)
			// and returns true, so the caller destroys it straight away.
			if (self.rockColor == Color.red)
			{
				var sootPos = Vector2.Lerp(self.firstChunk.pos, self.firstChunk.lastPos, 0.35f);
				self.room.AddObject(new SootMark(self.room, sootPos, 40f, true));
				Vector2 pos = self.firstChunk.pos;
				self.room.AddObject(new Explosion(self.room, self, pos, 7, 250f, 6.2f, 2f, 280f, 0.25f, self.thrownBy, 0.7f, 160f, 1f));
				self.room.AddObject(new Explosion.ExplosionLight(pos, 280f, 1f, 7, self.color));
				self.room.AddObject(new Explosion.ExplosionLight(pos, 230f, 1f, 3, new Color(1f, 1f, 1f)));
				self.room.AddObject(new ExplosionSpikes(self.room, pos, 14, 30f, 9f, 7f, 170f, self.color));
				self.room.AddObject(new ShockWave(pos, 330f, 0.045f, 5, false));
				self.room.PlaySound(SoundID.Bomb_Explode, sootPos);
				return true;
			}
			else if(self.rockColor == Color.green)
            {
                // Example: darkness 0.4 gives 70 ticks; strength = timer/70 then falls from about
                // 1 to 0 as the timer counts down.
                int timerLength = (int)(self.darkness * 150) + 10;
                float strength = (float)data.timer / timerLength;
                // The first call only starts the timer and returns; smoke begins on the next tick.
                if (data.timer < 0)
                {
                    data.timer = timerLength;
                    UnityEngine.Debug.Log("Timer: " + timerLength);
                    return false;
                }
                if(data.smoke == null)
                {
                    data.smoke = new BlackHaze(self.room, self.tailPos);
                    self.room.AddObject(data.smoke);
                    PoisonSmoke.Add(data.smoke, data.smoke);
                }
                else 
                {
                    // A haze left in an old room is destroyed, and a fresh one is made in the
                    // current room on the next tick.
                    if(data.smoke.room != self.room)
                    {
                        data.smoke.Destroy();
                        data.smoke = null;
                        return false;
                    }
                    data.smoke.MoveTo(self.tailPos, false);

                    if(self.soundLoop == null && strength > 0.01f)
                    {
                        self.soundLoop = new ChunkDynamicSoundLoop(self.bodyChunks[0]);
                    }
                    else
                    {
                        if (self.soundLoop.sound != SoundID.Hazer_Squirt_Smoke_LOOP)
                        {
                            self.soundLoop.sound = SoundID.Hazer_Squirt_Smoke_LOOP;
                        }
                        // Volume and pitch peak halfway through: at strength 0.5, sin is 1, so
                        // volume is 1 and pitch is 1.0; at 0.1, volume is about 0.0004 and pitch
                        // about 0.78.
                        self.soundLoop.Volume = Mathf.Pow(Mathf.Clamp01(Mathf.Sin(strength * Mathf.PI) * 1.2f), 8);
                        self.soundLoop.Pitch = 0.6f + 0.4f * Mathf.Pow(Mathf.Clamp01(Mathf.Sin(strength * Mathf.PI)), 0.7f);
                        self.soundLoop.Update();
                        if(strength < 0.01f)
                        {
                            self.soundLoop = null;
                        }
                    }
                    data.smoke.EmitSmoke(Custom.DegToVec(UnityEngine.Random.value * 360f) * 50f * self.darkness, strength);
					// Big puffs come every fifth tick only in the middle half of the timer, while
					// strength is between 0.25 and 0.75.
					if(strength < 0.75f && strength > 0.25f && data.timer % 5 == 0)
                    {
						UnityEngine.Debug.Log("Emit Beeg!");
						data.smoke.EmitBigSmoke(self.darkness / 3f);
                    }
                }
            }
			else if(self.rockColor == Color.yellow)
			{
				// Example: darkness 0.5 gives (0.5+15)*40 = 620 ticks; the radius
				// darkness*5*timer/20 starts near 77.5 and shrinks as the timer falls.
				int glowTime = (int)((0.5 + 30 * self.darkness) * 40);
				float glowRad = self.darkness * 5f * (data.timer / 20f);
				return SetGlow(data, self, 1f, glowRad, glowTime);
			}
			else if(self.rockColor == Color.blue)
            {
                // The thrower's body chunks are all moved onto the pebble. thrownBy is then
                // cleared, so this happens once per throw.
                if (self.thrownBy != null)
                {
                    Vector2 pos = self.firstChunk.pos;
                    foreach (BodyChunk bodyChunk in self.thrownBy.bodyChunks)
                    {
                        bodyChunk.pos = pos;
                    }
					self.room.PlaySound(SoundID.Death_Lightning_Spark_Object, pos);
					self.thrownBy = null;
                }
                // Example: darkness 0.4 gives (int)10 = 10 ticks of flash.
                int flashTime = (int)(self.darkness * 5f + 8f);
                // Brightness follows sin(timer / flashTime * π)^0.4, so it rises and falls once
                // over the flashTime-tick timer.
                float brightness = Mathf.Pow(Mathf.Sin((float)data.timer / flashTime * Mathf.PI), 0.4f);
				data.lightIntensity = brightness;
				// The radius runs from 45*45 up to 150*45 as brightness rises, with up to 10 of
				// random jitter on top.
				float glowRad = Mathf.Lerp(45f, 150f, brightness) * 45f + 10f * UnityEngine.Random.value;
				return SetGlow(data, self, 1f, glowRad, flashTime);
			}
			else if (self.rockColor == self.Orange)
			{
				// Orange gives a nearby pebble at least one extra usage, plus one more each time a
				// roll under darkness succeeds; if no pebble is in range it returns false and
				// stays armed, retrying each tick.
				var otherFP = FPInRange(self);
				if (otherFP != null)
				{
					do
                    {FivePebblesCWT.getData(otherFP).usage++;}
                    while(UnityEngine.Random.value < self.darkness);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Scans every object layer of the room and returns the first other FivePebbles whose first
		/// chunk is within 40 units, or null.
		/// </summary>
		static FivePebbles FPInRange(FivePebbles self)
        {
            for (int i = 0; i < self.room.physicalObjects.Length; i++)
            {
                for (int j = 0; j < self.room.physicalObjects[i].Count; j++)
                {
					var otherObj = self.room.physicalObjects[i][j];
					if(otherObj is FivePebbles fp && otherObj != self && Custom.DistLess(self.bodyChunks[0].pos, otherObj.bodyChunks[0].pos, 40))
                    {
						return fp;
                    }
                }
            }
			return null;
        }

		/// <summary>
		/// Shared by the timed glow effects. The first call sets the timer and returns false; later
		/// calls create or move the light, and the call returns true once the timer reaches 3 or
		/// less, which makes the caller destroy the pebble.
		/// </summary>
		private static bool SetGlow(FivePebblesCWT.Data data, FivePebbles self, float alpha, float rad, int timer)
        {
			if (data.timer < 0)
			{
				data.timer = timer;
				UnityEngine.Debug.Log("Timer: " + timer);
				return false;
			}
			if(data.lightSource == null)
            {
				data.lightSource = new LightSource(self.firstChunk.pos, false, self.rockColor, self);
				data.lightSource.affectedByPaletteDarkness = 0.5f;
				self.room.AddObject(data.lightSource);
			}
			data.lightSource.setPos = self.firstChunk.pos;
			data.lightSource.setAlpha = alpha;
			data.lightSource.setRad = rad;
			if (data.timer <= 3)
			{
				return DestroyLightSource(data, true);
			}
			// If the light has ended up in another room it is dropped, but the pebble is kept
			// (false); a new light is made next tick.
			if (data.lightSource.room != self.room)
			{
				return DestroyLightSource(data, false);
			}
			return false;
		}

		/// <summary>
		/// Destroys and clears the light, then passes destroySelf back as the effect's result.
		/// </summary>
		private static bool DestroyLightSource(FivePebblesCWT.Data data, bool destroySelf)
        {
			data.lightSource.Destroy();
			data.lightSource = null;
			return destroySelf;
		}

		private void Rock_ctor(On.Rock.orig_ctor orig, Rock self, AbstractPhysicalObject abstractPhysicalObject, World world)
		{
			// Recorded before orig so the rock is already in the set when its constructor runs.
			FivePebbleCandidates.Add(self, self);
			orig(self, abstractPhysicalObject, world);
		}

		private void Rock_Update(On.Rock.orig_Update orig, Rock self, bool eu)
		{
			if (self is FivePebbles pebble && !ModOptions.DisableFuse.Value)
			{
				FivePebblesBlow(pebble);
			}

			// The chance is rolled once per rock, on its first update, where CreatePebble can use
			// self.room.
			if(FivePebbleCandidates.TryGetValue(self, out _))
			{
				FivePebbleCandidates.Remove(self);
				// PebbleChance is a percentage, so 25 gives a 0.25 chance.
				if (!(self is FivePebbles) && UnityEngine.Random.value < (ModOptions.PebbleChance.Value / 100f))
				{
					CreatePebble(self);
				}
			}
			orig(self, eu);
		}

		private void CreatePebble(Rock self)
		{
			Room room = self.room;
			float hue = UnityEngine.Random.value;
			BodyChunk bodyChunk = self.bodyChunks[0];
			IntVector2 tilePosition = room.GetTilePosition(bodyChunk.pos);
			// The new pebble's abstract position is the tile under the rock's first chunk.
			WorldCoordinate pos = new WorldCoordinate(room.abstractRoom.index, tilePosition.x, tilePosition.y, 0);
			FivePebblesAbstract abstractPebble = new FivePebblesAbstract(room.world, pos, room.game.GetNewID())
			{
			  hue = hue,
			  saturation = 0.5f,
			  scaleX = 1f,
			  scaleY = 1f,
			  damage = 2f
			};
			var pebble = new FivePebbles(abstractPebble, self.firstChunk.pos, new Vector2(0f, 0f));
			// Fuse 0 is below 1, so the new pebble counts into negatives and stays idle; usage 0
			// means its first Destroy removes it.
			FivePebblesCWT.getData(pebble).fuse = 0;
			FivePebblesCWT.getData(pebble).usage = 0;
			room.AddObject(pebble);
			// The pebble's abstract entity takes the rock's place in the abstract room before the
			// rock is destroyed.
			room.abstractRoom.AddEntity(abstractPebble);
			room.abstractRoom.RemoveEntity(self.abstractPhysicalObject);
			self.Destroy();
		}

		private void FivePebblesBlow(FivePebbles self)
		{
			var data = FivePebblesCWT.getData(self);
			// The fuse counts down outside 1..3 and holds inside it, calling the effect every tick
			// until the effect returns true or Destroy resets it.
			if(data.fuse > 3 || data.fuse < 1)
            {
				data.fuse--;
				// Sparks only while the fuse is above 3; example: darkness 0.5 gives a modulus of
				// (int)3, so sparks can come on every third tick, each with a 0.5 chance.
				if (data.fuse > 3 && UnityEngine.Random.value < self.darkness && data.fuse % (int)(4 - 2 * self.darkness) == 0)
					self.room.AddObject(new Spark(Vector2.Lerp(self.firstChunk.lastPos, self.firstChunk.pos, UnityEngine.Random.value), self.firstChunk.vel * 0.1f + new Vector2(3.2f * (UnityEngine.Random.value - 0.5f), 3.2f * (UnityEngine.Random.value - 0.5f)), Color.Lerp(self.rockColor, Color.yellow, 0.75f), null, 7, 30));
			}
            else
            {
				if (FivePebblesEffect(self)) Destroy(self);
            }
			// The timer counts down the same way; landing in 1..3 ends a timed effect through
			// Destroy.
			if(data.timer > 3 || data.timer < 1)
            {
				data.timer--;
            }
            else
            {
				Destroy(self);
            }
			if(self.rockColor == self.Orange)
            {
				var otherFP = FPInRange(self);
				if(otherFP != null)
                {
					// Example: darkness 0.5 gives a period of 60, so near another pebble it blinks
					// whenever |fuse| is a multiple of 60, with a small chance to arm itself.
					if(Mathf.Abs(data.fuse) % (int)(80f - self.darkness * 40f) == 0)
                    {
						self.blink = 5;
						if (UnityEngine.Random.value < 0.2f) otherFP.blink = 5;
						if (UnityEngine.Random.value < 0.0002f) data.fuse = 2;
                    }
                }
            }
		}

		/// <summary>
		/// Zeroing fuse and timer makes both drop to -1 on the next tick, which returns the pebble
		/// to idle, so startFuse can arm it again.
		/// </summary>
		private void Destroy(FivePebbles self)
        { 
			var data = FivePebblesCWT.getData(self);
			data.fuse = 0;
			data.timer = 0;
			--data.usage;
			UnityEngine.Debug.Log("Usage: " + data.usage);

			// Red and blue get no pop here; red has already exploded.
			if (self.rockColor != UnityEngine.Color.red && self.rockColor != UnityEngine.Color.blue)
			{
				UnityEngine.Debug.Log("Should Pop!");
				Vector2 pos = self.firstChunk.pos;
				self.room.AddObject(new ShockWave(pos, 160f * self.TotalMass, 0.07f, 3, false));
				for (int k = 0; k < 10; k++)
				{
					// Ten drips fly out in random directions at speeds between 10 and 26 times
					// darkness.
					self.room.AddObject(new WaterDrip(pos, Custom.DegToVec(UnityEngine.Random.value * 360f) * Mathf.Lerp(10f * self.darkness, 26f * self.darkness, UnityEngine.Random.value), false));
				}
				self.room.PlaySound(SoundID.Snail_Pop, pos);
			}
			// Removed only once usage goes negative, so each usage granted by an orange pebble
			// buys one more triggering.
			if (data.usage < 0)
			{
				self.room.abstractRoom.RemoveEntity(self.abstractPhysicalObject);
				self.Destroy();
			}
		}

		/// <summary>
		/// Sets rotationSpeed to zero without calling orig, so no random spin is applied.
		/// </summary>
		private void Weapon_SetRandomSpin(On.Weapon.orig_SetRandomSpin orig, Weapon self)
		{
			self.rotationSpeed = 0f;
		}
	}
}
