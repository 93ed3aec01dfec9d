/*
 * Starts the main activity's Bluetooth provider when the adapter reports it is on. The activity is
 * kept in a static field, set by the one-argument constructor, so instances the system creates
 * through the empty constructor can still reach it.
 */
using Android.App;
using Android.Bluetooth;
using Android.Content;

namespace Norvinia
{
	/// <summary>
	/// U paketu BroadcastReceiver.
	/// </summary>
	[BroadcastReceiver(Enabled = true)]
	[IntentFilter(new[] { BluetoothAdapter.ActionStateChanged })]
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
			if (action == BluetoothAdapter.ActionStateChanged)
			{	int state = intent.GetIntExtra(BluetoothAdapter.ExtraState, int.MinValue);
				if (state == (int)State.On)
				{
					if (activity?.GetType() == typeof(ActGlavna))
						((ActGlavna)activity).BluetoothProviderStart();
				}
			}
		}
	}
}
