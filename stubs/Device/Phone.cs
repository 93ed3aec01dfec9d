// Stand-in for the phone: starts the app as Android's launcher does, takes the user's taps as typed commands and prints the screen.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Widget;

namespace Device
{
    public class Phone
    {
        readonly string dataDir;
        int toastsShown, intentsShown, tonesShown;

        public Phone(string dataDir)
        {
            this.dataDir = dataDir;
        }

        /// <summary>Taps the app's icon: the [Application] class, then the MainLauncher activity.</summary>
        public string Start()
        {
            DeviceHost.Start(Assembly.Load("Norvinia"), dataDir);
            toastsShown = intentsShown = tonesShown = 0;
            return Screen();
        }

        /// <summary>Runs one command, lets the main thread do its work, and gives the screen.</summary>
        public string Run(string line)
        {
            string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return Screen();
            }
            string rest = words.Length > 1 ? words[1] : string.Empty;
            switch (words[0])
            {
                case "tap":
                    string[] target = rest.Split(' ');
                    // The n-th visible view with that id name, counted from 1, gets PerformClick
                    // directly with no hit test, so it is clicked even when another view covers
                    // it, unlike under a finger tap.
                    Find(target[0], target.Length > 1 ? int.Parse(target[1]) : 1).PerformClick();
                    break;
                case "pin":
                    // Pins are the visible ImageButtons without an id (Id 0 or less), counted from
                    // 1 in view order; "pin 2" clicks the second of them.
                    Views().OfType<ImageButton>().Where(b => b.Id <= 0).ElementAt(int.Parse(rest) - 1).PerformClick();
                    break;
                case "pref":
                    Views().First(v => (v.Tag as Android.Support.V7.Preferences.Preference)?.Key == rest).PerformClick();
                    break;
                case "seek":
                    string[] seek = rest.Split(' ');
                    ((SeekBar)Find(seek[0], 1)).Drag(int.Parse(seek[1]));
                    break;
                case "menu":
                    // Views inside a closed drawer are listed here too, so the menu item is picked
                    // on the first NavigationView after the drawer is opened in code, with no
                    // swipe or toggle tap.
                    var all = Shown(DeviceHost.TopActivity.ContentView, 0, true).Select(p => p.Item1).ToList();
                    all.OfType<DrawerLayout>().FirstOrDefault()?.OpenDrawer(Android.Support.V4.View.GravityCompat.Start);
                    if (!all.OfType<NavigationView>().First().Pick(rest))
                    {
                        throw new ArgumentException("no menu item " + rest);
                    }
                    break;
                case "search":
                    EditText box = Views().OfType<EditText>().First();
                    box.Text = rest;
                    box.OnEditorAction(box.ImeOptions);
                    break;
                case "pick":
                    Pick(rest);
                    break;
                case "back":
                    if (DeviceHost.Dialogs.Count > 0)
                    {
                        DeviceHost.Dialogs.Last().Dismiss();
                    }
                    else
                    {
                        DeviceHost.TopActivity?.OnBackPressed();
                    }
                    break;
                case "wait":
                    int ms = (int)(double.Parse(rest, System.Globalization.CultureInfo.InvariantCulture) * 1000);
                    Looper.RunPending(ms, ms);
                    break;
                case "scan":
                    var code = new ZXing.BarcodeWriterPixelData { Format = ZXing.BarcodeFormat.QR_CODE, Options = new ZXing.Common.EncodingOptions { Width = 200, Height = 200 } }.Write(rest);
                    // A 200x200 QR code of the text is drawn and handed to the scanner as one
                    // camera frame, in place of a real camera image.
                    ZXing.Mobile.CameraStandIn.Frame(new ZXing.RGBLuminanceSource(code.Pixels, code.Width, code.Height, ZXing.RGBLuminanceSource.BitmapFormat.BGRA32));
                    break;
                case "beacon":
                    byte[][] uid = rest.Split(' ').Select(Convert.FromHexString).ToArray();
                    byte[] advertisement = new byte[] { 2, 0x01, 0x06, 3, 0x03, 0xAA, 0xFE, (byte)(uid[0].Length + uid[1].Length + 7), 0x16, 0xAA, 0xFE, 0x00, 0xEE }.Concat(uid[0]).Concat(uid[1]).Concat(new byte[2]).ToArray();
                    // The advertisement goes straight to the scanner, and the device address is
                    // made from the instance bytes: instance hex 0A0B gives address 0A:0B, where a
                    // real beacon has its own address.
                    Android.Bluetooth.BluetoothAdapter.DefaultAdapter.BluetoothLeScanner?.Deliver(advertisement, BitConverter.ToString(uid[1]).Replace('-', ':'));
                    break;
                case "bluetooth":
                    _ = rest == "on" ? Android.Bluetooth.BluetoothAdapter.DefaultAdapter.Enable() : Android.Bluetooth.BluetoothAdapter.DefaultAdapter.Disable();
                    break;
                default:
                    throw new ArgumentException("unknown command " + words[0]);
            }
            Looper.RunPending();
            return Screen();
        }

        /// <summary>Picks an item or a button of the open dialog by its text.</summary>
        void Pick(string text)
        {
            Dialog dialog = DeviceHost.Dialogs.Last();
            int item = dialog.Items?.ToList().IndexOf(text) ?? -1;
            if (item >= 0)
            {
                dialog.ClickItem(item);
                return;
            }
            foreach (DialogButtonType which in Enum.GetValues<DialogButtonType>())
            {
                if (dialog.GetButtonText(which) == text)
                {
                    dialog.ClickButton(which);
                    return;
                }
            }
            throw new ArgumentException("the dialog has no " + text);
        }

        /// <summary>The n-th visible view with that id name.</summary>
        View Find(string idName, int n)
        {
            View view = Views().Where(v => v.Id > 0 && ResourceTable.GetName(v.Id) == idName).Skip(n - 1).FirstOrDefault();
            return view ?? throw new ArgumentException("no view " + idName + " " + n);
        }

        /// <summary>The visible views of the front activity, in order.</summary>
        IEnumerable<View> Views()
        {
            return Shown(DeviceHost.TopActivity?.ContentView, 0).Select(p => p.Item1);
        }

        static IEnumerable<Tuple<View, int>> Shown(View view, int depth, bool withDrawer = false)
        {
            if (view == null || view.Visibility != ViewStates.Visible)
            {
                yield break;
            }
            yield return Tuple.Create(view, depth);
            var group = view as ViewGroup;
            if (group == null)
            {
                yield break;
            }
            var drawer = view as DrawerLayout;
            for (int i = 0; i < group.ChildCount; i++)
            {
                View child = group.GetChildAt(i);
                if (child is NavigationView && drawer != null && !withDrawer && !drawer.IsDrawerOpen(Android.Support.V4.View.GravityCompat.Start))
                {
                    continue;
                }
                foreach (var shown in Shown(child, depth + 1, withDrawer))
                {
                    yield return shown;
                }
            }
        }

        public string Screen()
        {
            var screen = new StringBuilder();
            Activity activity = DeviceHost.TopActivity;
            screen.AppendLine("== " + (activity == null ? "(no app on screen)" : activity.GetType().Name) + " ==");
            foreach (var shown in Shown(activity?.ContentView, 0))
            {
                string line = Describe(shown.Item1);
                if (line != null)
                {
                    screen.Append(' ', shown.Item2).AppendLine(line);
                }
            }
            foreach (Dialog dialog in DeviceHost.Dialogs)
            {
                screen.AppendLine("[dialog] " + dialog.Title + (dialog.Message == null ? string.Empty : ": " + dialog.Message));
                foreach (string item in dialog.Items ?? new string[0])
                {
                    screen.AppendLine("  - " + item);
                }
                var buttons = Enum.GetValues<DialogButtonType>().Select(dialog.GetButtonText).Where(b => b != null);
                if (buttons.Any())
                {
                    screen.AppendLine("  buttons: " + string.Join(" | ", buttons));
                }
            }
            ZXing.Mobile.MobileBarcodeScanningOptions scanning = ZXing.Mobile.CameraStandIn.Scanning;
            if (scanning != null)
            {
                screen.AppendLine("[camera] scanning " + string.Join(",", scanning.PossibleFormats) + (ZXing.Mobile.CameraStandIn.TorchOn ? ", torch on" : string.Empty));
            }
            foreach (Android.Media.MediaPlayer player in DeviceHost.Players)
            {
                screen.AppendLine("[audio " + player.Source + (player.IsPlaying ? " playing " : " paused ") + TimeSpan.FromMilliseconds(player.CurrentPosition).ToString(@"m\:ss") + "/" + TimeSpan.FromMilliseconds(player.Duration).ToString(@"m\:ss") + "]");
            }
            // Each toast, outside intent and tone is printed in only one screen, because the
            // counters set below skip what was already shown; a real toast stays visible for a
            // while.
            foreach (string toast in DeviceHost.Toasts.Skip(toastsShown))
            {
                screen.AppendLine("[toast] " + toast);
            }
            foreach (Intent intent in DeviceHost.ExternalIntents.Skip(intentsShown))
            {
                screen.AppendLine("[intent] " + Describe(intent));
            }
            foreach (string tone in DeviceHost.Tones.Skip(tonesShown))
            {
                screen.AppendLine("[" + tone + "]");
            }
            toastsShown = DeviceHost.Toasts.Count;
            intentsShown = DeviceHost.ExternalIntents.Count;
            tonesShown = DeviceHost.Tones.Count;
            return screen.ToString();
        }

        static string Describe(View view)
        {
            var parts = new List<string>();
            if (view.Id > 0)
            {
                parts.Add(ResourceTable.GetName(view.Id) + ":");
            }
            var preference = view.Tag as Android.Support.V7.Preferences.Preference;
            if (preference != null)
            {
                parts.Add("pref " + preference.Key + ":");
            }
            var text = view as TextView;
            if (text != null && !string.IsNullOrEmpty(text.Text))
            {
                parts.Add("\"" + text.Text.Replace("\n", "\\n") + "\"");
            }
            var image = view as ImageView;
            if (image?.ShownSource != null)
            {
                parts.Add("[" + image.ShownSource + (image.ShownWidth < 0 ? string.Empty : " " + image.ShownWidth + "x" + image.ShownHeight) + "]");
            }
            string drawable = text?.GetCompoundDrawables().FirstOrDefault(d => d != null)?.Source;
            if (drawable != null)
            {
                parts.Add("[" + drawable + "]");
            }
            var progress = view as ProgressBar;
            if (progress != null)
            {
                parts.Add(progress.Progress + "/" + progress.Max);
            }
            var video = view as VideoView;
            if (video?.VideoUri != null)
            {
                parts.Add("[" + video.VideoUri + (video.IsPlaying ? " playing" : string.Empty) + "]");
            }
            var compound = view as CompoundButton;
            if (compound != null)
            {
                parts.Add(compound.Checked ? "(checked)" : "(unchecked)");
            }
            if (view.GetX() != 0 || view.GetY() != 0)
            {
                parts.Add("@" + view.GetX() + "," + view.GetY());
            }
            if (view.Alpha < 1)
            {
                parts.Add("(dim)");
            }
            if (view.BackgroundTintList != null)
            {
                parts.Add("(tint " + new Android.Graphics.Color(view.BackgroundTintList.DefaultColor) + ")");
            }
            if (!view.Enabled)
            {
                parts.Add("(disabled)");
            }
            return parts.Count == 0 ? null : view.GetType().Name + " " + string.Join(" ", parts);
        }

        static string Describe(Intent intent)
        {
            return string.Join(" ", new[] { intent.Action, intent.Data?.ToString(), intent.Type, intent.GetStringExtra(Intent.ExtraText) }.Where(s => s != null));
        }
    }
}
