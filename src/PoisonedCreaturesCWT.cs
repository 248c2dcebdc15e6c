/*
 * Lazily attaches a Data record to each Creature through a ConditionalWeakTable, holding a weak
 * set of BigBlackHaze particles and two integer counters; getData returns the same record for a
 * creature until it is collected.
 */
using System.Runtime.CompilerServices;
using Smoke;

namespace FivePebbles;

public static class PoisonedCreaturesCWT
{
    public static Data getData(this Creature self) => PoisonedCreaturesData.GetValue(self, (Creature x) => new Data(x));
    private static ConditionalWeakTable<Creature, Data> PoisonedCreaturesData = new ConditionalWeakTable<Creature, Data>();

    public class Data
    {
        public Creature affectedCreature;
        public ConditionalWeakTable<Smoke.BlackHaze.BigBlackHaze, Smoke.BlackHaze.BigBlackHaze> offendingParticles = new ConditionalWeakTable<Smoke.BlackHaze.BigBlackHaze, Smoke.BlackHaze.BigBlackHaze>();
        public int offenders;
        public int timetoPoison;

        public Data(Creature self)
        {

        }
    }
}
