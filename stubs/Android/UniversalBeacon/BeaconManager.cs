// Replacement for the UniversalBeacon library (UniversalBeacon.Library.Core.Interfaces): the packet provider contract and the beacon manager.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using UniversalBeacon.Library.Core.AdTypes;
using UniversalBeacon.Library.Core.Entities;

namespace UniversalBeacon.Library.Core.Interfaces
{
    public partial interface IBluetoothPacketProvider
    {
        event EventHandler<BLEAdvertisementPacketArgs> AdvertisementPacketReceived;

        void Start();

        void Stop();
    }

    /// <summary>
    /// Keeps the beacons seen by the provider (one per Bluetooth address); a new one raises BeaconAdded.
    /// </summary>
    public partial class BeaconManager
    {
        private readonly IBluetoothPacketProvider provider;
        private readonly Action<Action> invokeAction;

        public ObservableCollection<Beacon> BluetoothBeacons { get; } = new ObservableCollection<Beacon>();

        public event EventHandler<Beacon> BeaconAdded;

        public BeaconManager(IBluetoothPacketProvider provider, Action<Action> invokeAction)
        {
            this.provider = provider;
            this.invokeAction = invokeAction;
            provider.AdvertisementPacketReceived += Provider_AdvertisementPacketReceived;
        }

        public void Start()
        {
            provider.Start();
        }

        public void Stop()
        {
            provider.Stop();
        }

        private void Provider_AdvertisementPacketReceived(object sender, BLEAdvertisementPacketArgs e)
        {
            invokeAction(() => ReceivePacket(e.Data));
        }

        public void ReceivePacket(BLEAdvertisementPacket packet)
        {
            Beacon beacon = BluetoothBeacons.FirstOrDefault(b => b.BluetoothAddress == packet.BluetoothAddress);
            if (beacon != null)
            {
                beacon.UpdateBeacon(packet);
                return;
            }

            beacon = new Beacon(packet);
            BluetoothBeacons.Add(beacon);
            BeaconAdded?.Invoke(this, beacon);
        }
    }
}
