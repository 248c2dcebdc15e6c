/*
 * Attaches a lazily created Data record to each FivePebbles instance through a
 * ConditionalWeakTable, so getData returns the same record for the same pebble on every call, and
 * the record goes away once the pebble is collected.
 */
using System.Runtime.CompilerServices;
using Smoke;
using static Smoke.BlackHaze;
using UnityEngine;

namespace FivePebbles;

public static class FivePebblesCWT
{
    public static Data getData(this FivePebbles self) => FivePebblesData.GetValue(self, (FivePebbles x) => new Data(x));
    private static ConditionalWeakTable<FivePebbles, Data> FivePebblesData = new ConditionalWeakTable<FivePebbles, Data>();

    public class Data
    {
        public int fuse;
        public int timer;
        public int usage;
        public LightSource lightSource;
        public float lightIntensity;
        public BlackHaze smoke;

        public Data(FivePebbles self)
        {

        }
    }
}
