/*
 * A process-wide notification hub. SetSignal wraps a SignalTip in event arguments and raises the
 * static SignalSet event with a null sender; when there are no subscribers, nothing happens.
 */
using System;

namespace Shared
{
    public class Signal
    {
        /// <summary>
        /// Handlers stay referenced by this static event until they are removed.
        /// </summary>
        public static event EventHandler<SignalSetEventArgs> SignalSet;

        public static void SetSignal(SignalTip signalTip)
        {
            OnSignalSet(new SignalSetEventArgs { SignalTip = signalTip });
        }

        protected static void OnSignalSet(SignalSetEventArgs e)
        {
            SignalSet?.Invoke(null, e);
        }

        public enum SignalTip
        {
            Audio
        }
    }

    /// <summary>
    /// Signal set event arguments.
    /// </summary>
    public class SignalSetEventArgs : EventArgs
    {
        /// <summary>
        /// Signal tip.
        /// </summary>
        /// <value>Signal tip.</value>
        public Signal.SignalTip SignalTip { get; set; }
    }
}
