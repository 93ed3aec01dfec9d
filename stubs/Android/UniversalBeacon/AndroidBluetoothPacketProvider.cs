// Replacement for the UniversalBeacon library (UniversalBeacon.Library, Android): packets from the Bluetooth LE scanner.
using System;
using System.Globalization;
using Android.Bluetooth;
using Android.Bluetooth.LE;
using Android.Content;
using UniversalBeacon.Library.Core.AdTypes;
using UniversalBeacon.Library.Core.Interfaces;
using UniversalBeacon.Library.Core.Parsing.DataSection;

namespace UniversalBeacon.Library
{
    /// <summary>
    /// Scans with the Bluetooth adapter's BluetoothLeScanner (none while Bluetooth is off) and turns each scan result into a BLEAdvertisementPacket.
    /// </summary>
    public partial class AndroidBluetoothPacketProvider : Java.Lang.Object, IBluetoothPacketProvider
    {
        private readonly BluetoothAdapter adapter;
        private readonly BleScanCallback scanCallback;

        public event EventHandler<BLEAdvertisementPacketArgs> AdvertisementPacketReceived;

        public AndroidBluetoothPacketProvider(Context context)
        {
            adapter = ((BluetoothManager)context.GetSystemService(Context.BluetoothService)).Adapter;
            scanCallback = new BleScanCallback(this);
        }

        public void Start()
        {
            adapter.BluetoothLeScanner?.StartScan(scanCallback);
        }

        public void Stop()
        {
            adapter.BluetoothLeScanner?.StopScan(scanCallback);
        }

        private void OnScanResult(ScanResult result)
        {
            BLEAdvertisementPacket packet = new BLEAdvertisementPacket
            {
                BluetoothAddress = ulong.Parse(result.Device.Address.Replace(":", string.Empty), NumberStyles.HexNumber),
                Advertisement = new BLEAdvertisement { DataSections = BLEAdvertisementDataSection.Parse(result.ScanRecord.GetBytes()) }
            };
            AdvertisementPacketReceived?.Invoke(this, new BLEAdvertisementPacketArgs(packet));
        }

        private partial class BleScanCallback : ScanCallback
        {
            private readonly AndroidBluetoothPacketProvider provider;

            public BleScanCallback(AndroidBluetoothPacketProvider provider)
            {
                this.provider = provider;
            }

            public override void OnScanResult(ScanCallbackType callbackType, ScanResult result)
            {
                provider.OnScanResult(result);
            }
        }
    }
}
