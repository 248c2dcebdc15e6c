using Smoke;
using RWCustom;
using UnityEngine;

namespace FivePebbles
{
	public partial class Plugin
	{
		private void BigBlackHaze_DrawSprites(On.Smoke.BlackHaze.BigBlackHaze.orig_DrawSprites orig, Smoke.BlackHaze.BigBlackHaze self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
		{
			orig(self, sLeaser, rCam, timeStacker, camPos);
			// Puffs of green pebbles take the same tint as their segments in BlackHazeSegment_MyColor.
			if (PoisonSmoke.TryGetValue(self.owner, out _))
			{
				foreach (FSprite sprite in sLeaser.sprites)
				{
					sprite.color = Color.Lerp(new Color(0, 0.25f, 0.08f), sprite.color, 0.8f);
				}
			}
		}

		static void PoisonCreatures(Creature self)
		{
			var data = PoisonedCreaturesCWT.getData(self);
			foreach (var obj in self.room.updateList)
			{
				// Each poison puff that covers the main body chunk counts once for this creature.
				if (obj is Smoke.BlackHaze.BigBlackHaze haze && PoisonSmoke.TryGetValue(haze.owner, out _)
					&& !data.offendingParticles.TryGetValue(haze, out _) && Custom.DistLess(haze.pos, self.mainBodyChunk.pos, haze.rad))
				{
					data.offendingParticles.Add(haze, haze);
					data.offenders++;
					data.affectedCreature = self;
				}
			}
			if (data.offenders > 0)
			{
				// More puffs poison faster: past 400 the creature dies.
				data.timetoPoison += data.offenders;
				if (data.timetoPoison > 400)
				{
					self.Die();
				}
			}
		}
	}
}
