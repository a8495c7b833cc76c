/*
 * Holds one row of the juice level table, parsed from string fields by column position, plus a
 * running total of the values needed up to this level.
 */
using System;
using GarneRa.utility;

namespace CannonRun
{
    public class JuiceData : IData
    {
        private const int DATA_LEVEL = 0;
        private const int DATA_VALUE_NEEDED = 1;
        private const int DATA_ITEM_UNLOCK = 2;
        private const int DATA_PICKUP_ID = 3;

        public int Level { get; private set; }
        public float ValueNeeded { get; private set; }
        public float AccumulatedValue { get; private set; }
        public string ItemUnlock { get; private set; }
        public int PickupId { get; private set; }


        public void ParseData(string[] _data)
        {
            Level = int.Parse(_data[DATA_LEVEL].Trim());
            // Read with int.Parse, so an entry with a decimal part throws.
            ValueNeeded = int.Parse(_data[DATA_VALUE_NEEDED].Trim());
            ItemUnlock = _data[DATA_ITEM_UNLOCK].Trim();
            PickupId = int.Parse(_data[DATA_PICKUP_ID].Trim());
        }

        /// <summary>
        /// Pass the previous level's data, or null for the first level. Called once per row, the
        /// result is the previous total plus this ValueNeeded; needs of 10 and 20 give 10 and 30.
        /// </summary>
        public void CalcAccumulatedValue(JuiceData _data)
        {
            if (_data != null)
                AccumulatedValue += _data.AccumulatedValue + ValueNeeded;
            else
                AccumulatedValue = ValueNeeded;
        }
    }
}
