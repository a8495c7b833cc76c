/*
 * Parses one row of the pickup table by fixed column positions into a type, name, integer value
 * and probability. Each field is trimmed, and a malformed number makes the parse throw.
 */
using System;
using System.Globalization;
using CodeStage.AntiCheat.ObscuredTypes;
using GarneRa.utility;

namespace CannonRun
{
    public class PickupData : IData
    {
        private const int DATA_TYPE = 0;
        private const int DATA_NAME = 1;
        private const int DATA_VALUE = 2;
        private const int DATA_PROBABILITY = 3;
        public Pickup.PickupType Type { get; private set; }
        public int Value { get; private set; }
        public string Name { get; private set; }
        public float Probablity { get; set; }

        public void ParseData(string[] _data)
        {
            // The number is cast straight to the enum.
            Type = (Pickup.PickupType) int.Parse(_data[DATA_TYPE].Trim());
            Name = (_data[DATA_NAME].Trim());
            Value = int.Parse(_data[DATA_VALUE].Trim());
            // The table writes decimals with a point, whatever the device's culture.
            Probablity = float.Parse(_data[DATA_PROBABILITY].Trim(), CultureInfo.InvariantCulture);
        }
    }
}
