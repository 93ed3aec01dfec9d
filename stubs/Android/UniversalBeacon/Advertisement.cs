// Replacement for the UniversalBeacon library (UniversalBeacon.Library.Core.AdTypes, .Parsing.DataSection): BLE advertisement packets and their AD structures.
using System;
using System.Collections.Generic;

namespace UniversalBeacon.Library.Core.Parsing.DataSection
{
    /// <summary>
    /// One AD structure of an advertisement: type and data.
    /// </summary>
    public partial class BLEAdvertisementDataSection
    {
        public const byte ServiceData16BitUuids = 0x16;

        public byte DataType { get; set; }

        public byte[] Data { get; set; }

        /// <summary>
        /// Splits the advertisement bytes into AD structures (length, type, data); a zero length ends the record.
        /// </summary>
        public static List<BLEAdvertisementDataSection> Parse(byte[] scanRecord)
        {
            List<BLEAdvertisementDataSection> sections = new List<BLEAdvertisementDataSection>();
            int i = 0;
            while (i < scanRecord.Length && scanRecord[i] > 0 && i + scanRecord[i] < scanRecord.Length)
            {
                int length = scanRecord[i];
                byte[] data = new byte[length - 1];
                Array.Copy(scanRecord, i + 2, data, 0, length - 1);
                sections.Add(new BLEAdvertisementDataSection { DataType = scanRecord[i + 1], Data = data });
                i += length + 1;
            }
            return sections;
        }
    }
}

namespace UniversalBeacon.Library.Core.AdTypes
{
    using UniversalBeacon.Library.Core.Parsing.DataSection;

    public partial class BLEAdvertisement
    {
        public List<BLEAdvertisementDataSection> DataSections { get; set; } = new List<BLEAdvertisementDataSection>();
    }

    public partial class BLEAdvertisementPacket
    {
        public ulong BluetoothAddress { get; set; }

        public BLEAdvertisement Advertisement { get; set; }
    }

    public partial class BLEAdvertisementPacketArgs : EventArgs
    {
        public BLEAdvertisementPacket Data { get; }

        public BLEAdvertisementPacketArgs(BLEAdvertisementPacket data)
        {
            Data = data;
        }
    }
}
