// Stand-in for Mono.Android (Android.Bluetooth, Android.Bluetooth.LE): an adapter that can be switched, a scanner fed by the device.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Bluetooth.LE;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.Bluetooth
{
    public enum State
    {
        Off = 10,
        On = 12
    }

    public sealed partial class BluetoothAdapter : Java.Lang.Object
    {
        public const string ActionStateChanged = "android.bluetooth.adapter.action.STATE_CHANGED";
        public const string ExtraState = "android.bluetooth.adapter.extra.STATE";

        static readonly BluetoothAdapter defaultAdapter = new BluetoothAdapter();
        readonly BluetoothLeScanner scanner = new BluetoothLeScanner();

        BluetoothAdapter()
        {
        }

        public static BluetoothAdapter DefaultAdapter
        {
            get { return defaultAdapter; }
        }

        State state = State.On;

        public bool IsEnabled
        {
            get { return state == State.On; }
        }

        public BluetoothLeScanner BluetoothLeScanner
        {
            get { return IsEnabled ? scanner : null; }
        }

        /// <summary>
        /// The state goes from Off to On at once, with no turning-on step, and the broadcast
        /// carries no previous state. Android switches asynchronously through STATE_TURNING_ON and
        /// also sends EXTRA_PREVIOUS_STATE.
        /// </summary>
        public bool Enable()
        {
            if (!IsEnabled)
            {
                ChangeState(State.On);
            }
            return true;
        }

        public bool Disable()
        {
            if (IsEnabled)
            {
                scanner.StopAll();
                ChangeState(State.Off);
            }
            return true;
        }

        void ChangeState(State newState)
        {
            state = newState;
            DeviceHost.Application?.SendBroadcast(new Intent(ActionStateChanged).PutExtra(ExtraState, (int)newState));
        }
    }

    public partial class BluetoothManager : Java.Lang.Object
    {
        public BluetoothAdapter Adapter
        {
            get { return BluetoothAdapter.DefaultAdapter; }
        }
    }

    public partial class BluetoothDevice : Java.Lang.Object
    {
        internal BluetoothDevice(string address)
        {
            Address = address;
        }

        public string Address { get; }
    }
}

namespace Android.Bluetooth.LE
{
    public enum ScanCallbackType
    {
        AllMatches = 1,
        FirstMatch = 2,
        MatchLost = 4
    }

    public abstract partial class ScanCallback : Java.Lang.Object
    {
        public virtual void OnScanResult([GeneratedEnum] ScanCallbackType callbackType, ScanResult result)
        {
        }
    }

    public sealed partial class ScanRecord : Java.Lang.Object
    {
        readonly byte[] bytes;

        internal ScanRecord(byte[] bytes)
        {
            this.bytes = bytes;
        }

        public byte[] GetBytes()
        {
            return bytes;
        }
    }

    public sealed partial class ScanResult : Java.Lang.Object
    {
        internal ScanResult(BluetoothDevice device, ScanRecord scanRecord)
        {
            Device = device;
            ScanRecord = scanRecord;
        }

        public BluetoothDevice Device { get; }

        public ScanRecord ScanRecord { get; }
    }

    public sealed partial class BluetoothLeScanner : Java.Lang.Object
    {
        readonly List<ScanCallback> callbacks = new List<ScanCallback>();

        internal BluetoothLeScanner()
        {
        }

        public void StartScan(ScanCallback callback)
        {
            lock (callbacks)
            {
                // Starting a scan with a callback that is already running is silently ignored.
                // Android instead reports SCAN_FAILED_ALREADY_STARTED to that callback's
                // OnScanFailed.
                if (!callbacks.Contains(callback))
                {
                    callbacks.Add(callback);
                }
            }
        }

        public void StopScan(ScanCallback callback)
        {
            lock (callbacks)
            {
                callbacks.Remove(callback);
            }
        }

        internal void StopAll()
        {
            lock (callbacks)
            {
                callbacks.Clear();
            }
        }

        /// <summary>
        /// Stand-in only: an advertisement heard by the radio; every running scan gets it on the main thread.
        /// </summary>
        public void Deliver(byte[] scanRecord, string address)
        {
            var result = new ScanResult(new BluetoothDevice(address), new ScanRecord(scanRecord));
            List<ScanCallback> running;
            lock (callbacks)
            {
                running = new List<ScanCallback>(callbacks);
            }
            foreach (ScanCallback callback in running)
            {
                Looper.Post(() => callback.OnScanResult(ScanCallbackType.AllMatches, result));
            }
        }
    }
}
