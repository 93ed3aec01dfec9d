/*
 * Turns a byte array into a long by reading its bytes as hex digits, first byte highest.
 */
using Android.Bluetooth.LE;
using Android.Runtime;

using System;

namespace Norvinia
{
	/// <summary>
	/// U paketu Callback.
	/// </summary>
	public class Ble
	{
		public static long ByteArray2Int64(byte[] bytes)
		{
			return Convert.ToInt64(BitConverter.ToString(bytes, 0).Replace("-", ""), 16);
		}
	}
}
