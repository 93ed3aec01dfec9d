// Replacement for the UniversalBeacon library (UniversalBeacon.Library.Core.Entities, .Enums): beacons and their Eddystone-UID frames.
using System.Collections.ObjectModel;
using System.Linq;
using UniversalBeacon.Library.Core.AdTypes;
using UniversalBeacon.Library.Core.Parsing.DataSection;

namespace UniversalBeacon.Library.Core.Enums
{
    public enum BeaconTypeEnum
    {
        Unknown,
        Eddystone
    }
}

namespace UniversalBeacon.Library.Core.Entities
{
    public abstract partial class BeaconFrameBase
    {
    }

    /// <summary>
    /// Eddystone-UID frame: service data 0xFEAA, frame type 0x00, tx power, 10-byte namespace, 6-byte instance.
    /// </summary>
    public partial class UidEddystoneFrame : BeaconFrameBase
    {
        public const byte FrameType = 0x00;

        public byte[] InstanceId { get; private set; }

        /// <param name="payload">Service data without the 16-bit UUID: frame type, tx power, namespace, instance.</param>
        public UidEddystoneFrame(byte[] payload)
        {
            InstanceId = payload.Skip(12).Take(6).ToArray();
        }
    }

    public partial class Beacon
    {
        public ObservableCollection<BeaconFrameBase> BeaconFrames { get; } = new ObservableCollection<BeaconFrameBase>();

        public ulong BluetoothAddress { get; private set; }

        public Beacon(BLEAdvertisementPacket packet)
        {
            BluetoothAddress = packet.BluetoothAddress;
            UpdateBeacon(packet);
        }

        /// <summary>
        /// Reads the packet's Eddystone service data into frames (a frame of the same type is replaced).
        /// </summary>
        public void UpdateBeacon(BLEAdvertisementPacket packet)
        {
            foreach (BLEAdvertisementDataSection section in packet.Advertisement.DataSections)
            {
                if (section.DataType != BLEAdvertisementDataSection.ServiceData16BitUuids || section.Data.Length < 3
                    || section.Data[0] != 0xAA || section.Data[1] != 0xFE)
                {
                    continue;
                }

                byte[] payload = section.Data.Skip(2).ToArray();
                if (payload[0] == UidEddystoneFrame.FrameType && payload.Length >= 18)
                {
                    BeaconFrameBase frame = new UidEddystoneFrame(payload);
                    BeaconFrameBase postojeci = BeaconFrames.FirstOrDefault(f => f is UidEddystoneFrame);
                    if (postojeci != null)
                    {
                        BeaconFrames[BeaconFrames.IndexOf(postojeci)] = frame;
                    }
                    else
                    {
                        BeaconFrames.Add(frame);
                    }
                }
            }
        }
    }
}
