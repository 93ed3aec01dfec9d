// Replacement for ZXing.Net.Mobile (ZXing.Mobile): the scanner fragment decodes the camera stand-in's frames with ZXing.Net, honouring the options.
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace ZXing.Mobile
{
    public partial class MobileBarcodeScanningOptions
    {
        public MobileBarcodeScanningOptions()
        {
            PossibleFormats = new List<BarcodeFormat>();
            DelayBetweenContinuousScans = 1000;
        }

        public List<BarcodeFormat> PossibleFormats { get; set; }

        public bool? TryHarder { get; set; }

        public bool? TryInverted { get; set; }

        public int DelayBetweenContinuousScans { get; set; }
    }

    /// <summary>Stand-in only: the phone's camera. The device feeds it frames; the scanning fragment, if any, decodes them.</summary>
    public static partial class CameraStandIn
    {
        public static bool HasTorch { get; set; } = true;

        public static bool TorchOn { get; internal set; }

        internal static ZXingScannerFragment Scanner { get; set; }

        /// <summary>The options of the running scan; null while nothing scans.</summary>
        public static MobileBarcodeScanningOptions Scanning
        {
            get { return Scanner?.options; }
        }

        /// <summary>Shows the camera a frame; returns the decoded result when a scanning fragment read a code from it.</summary>
        public static Result Frame(LuminanceSource frame)
        {
            return Scanner?.Analyze(frame);
        }
    }

    public partial class ZXingScannerFragment : Android.Support.V4.App.Fragment
    {
        Action<Result> scanResultHandler;
        internal MobileBarcodeScanningOptions options;
        DateTime lastResult = DateTime.MinValue;

        public bool UseCustomOverlayView { get; set; }

        public View CustomOverlayView { get; set; }

        public bool HasTorch
        {
            get { return CameraStandIn.HasTorch; }
        }

        public bool IsTorchOn
        {
            get { return CameraStandIn.TorchOn; }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Holds only the custom overlay, or nothing; ZXing.Net.Mobile's fragment puts its
            // overlay, or a default one, over a camera preview.
            var frame = new FrameLayout(Activity);
            if (UseCustomOverlayView && CustomOverlayView != null)
            {
                (CustomOverlayView.Parent as ViewGroup)?.RemoveView(CustomOverlayView);
                frame.AddView(CustomOverlayView);
            }
            return frame;
        }

        public void StartScanning(Action<Result> scanResultHandler, MobileBarcodeScanningOptions options = null)
        {
            this.scanResultHandler = scanResultHandler;
            this.options = options ?? new MobileBarcodeScanningOptions();
            CameraStandIn.Scanner = this;
        }

        public void StopScanning()
        {
            if (CameraStandIn.Scanner == this)
            {
                CameraStandIn.Scanner = null;
                CameraStandIn.TorchOn = false;
            }
            scanResultHandler = null;
        }

        public void Torch(bool on)
        {
            if (HasTorch)
            {
                CameraStandIn.TorchOn = on;
            }
        }

        public void ToggleTorch()
        {
            Torch(!IsTorchOn);
        }

        internal Result Analyze(LuminanceSource frame)
        {
            if (scanResultHandler == null || (DateTime.Now - lastResult).TotalMilliseconds < options.DelayBetweenContinuousScans)
            {
                return null;
            }
            var reader = new BarcodeReaderGeneric();
            reader.Options.PossibleFormats = options.PossibleFormats.Count > 0 ? options.PossibleFormats : null;
            reader.Options.TryHarder = options.TryHarder ?? false;
            reader.TryInverted = options.TryInverted ?? false;
            Result result = reader.Decode(frame);
            if (result != null)
            {
                lastResult = DateTime.Now;
                scanResultHandler(result);
            }
            return result;
        }
    }
}
