using Android.App;
using Android.Content;

namespace Norvinia
{
	/// <summary>
	/// U paketu BroadcastReceiver.
	/// </summary>
	[BroadcastReceiver(Enabled = true)]
	[IntentFilter(new[] { "android.bluetooth.adapter.action.STATE_CHANGED" })]
	public class BluetoothStateChangedReceiver : BroadcastReceiver
	{
		static Activity activity;

		public BluetoothStateChangedReceiver()
		{ }

		public BluetoothStateChangedReceiver(Activity activity)
		{
			BluetoothStateChangedReceiver.activity = activity;
		}

		public override void OnReceive(Context context, Intent intent)
		{
			string action = intent.Action;
			if (action == "android.bluetooth.adapter.action.STATE_CHANGED")
			{	int state = intent.GetIntExtra("android.bluetooth.adapter.extra.STATE", int.MinValue);
				if (state == 12)	// STATE_ON
				{
					if (activity?.GetType() == typeof(ActGlavna))
						((ActGlavna)activity).BluetoothProviderStart();
				}
			}
		}
	}
}
