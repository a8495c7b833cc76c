/*
 * Checks the shape of the juice tiers and pickup rows that the game loads. Juice levels run from 1
 * upward, and each AccumulatedValue is the running sum of ValueNeeded. Pickups have one row per
 * PickupType, and Probablity is a running total that never falls and ends at 1.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xunit;

namespace CannonRun.Tests.Rules
{
    /// <summary>The juice and pickup tables as the game loads them.</summary>
    public class DataTests : GameTest
    {
        [Fact]
        public void JuiceDataParsesTheRowsAndRunsTheTotals()
        {
            Start();
            List<JuiceData> tiers = Player.JuiceDataList;

            Assert.Equal(Enumerable.Range(1, tiers.Count), tiers.Select(_t => _t.Level));
            // Index 1 is level 2: it needs 30, unlocks pineapple and uses pickup 1.
            Assert.Equal((30f, "pineapple", 1), (tiers[1].ValueNeeded, tiers[1].ItemUnlock, tiers[1].PickupId));
            Assert.Equal(tiers[0].ValueNeeded, tiers[0].AccumulatedValue);
            for (int i = 1; i < tiers.Count; i++)
            {
                // Each tier's total adds its own ValueNeeded to the previous tier's total.
                Assert.Equal(tiers[i - 1].AccumulatedValue + tiers[i].ValueNeeded, tiers[i].AccumulatedValue);
            }
        }

        [Fact]
        public void PickupDataHasOneRowPerTypeWithRunningProbabilities()
        {
            // Loaded once per process: cleared so this run's first pickup loads it, on a device
            // whose culture writes decimals with a comma.
            Pickup.DataList = null;
            CultureInfo culture = CultureInfo.CurrentCulture;
            // de-DE writes decimals with a comma, so the 0.45 check below fails if loading parses
            // with the current culture.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            Start();
            Run("click Play", "wait 1");
            // The old culture is restored right after loading, so the asserts and later tests do
            // not run under de-DE.
            CultureInfo.CurrentCulture = culture;
            List<PickupData> pickups = Pickup.DataList;

            Assert.Equal(Enumerable.Range(0, (int)Pickup.PickupType.NUM), pickups.Select(_p => (int)_p.Type));
            Assert.Equal(("pineapple", 2), (pickups[1].Name, pickups[1].Value));
            Assert.Equal(0.45f, pickups[1].Probablity, 4);
            Assert.Equal(1f, pickups[pickups.Count - 1].Probablity, 4);
            for (int i = 1; i < pickups.Count; i++)
            {
                Assert.True(pickups[i].Probablity >= pickups[i - 1].Probablity);
            }
        }
    }
}
