/*
 * Logs an exception chain the same way as Razno.LogError, joining outer and inner messages with
 * semicolons under a package:Type.Method() tag. It also returns the joined message, so callers can
 * show or store it.
 */
using Android.Content;
using Android.Util;
using System;
using System.Reflection;

namespace SharedBasic
{
    public static class Errors
    {
        public static string LogError(Context context, Type type, MethodBase methodBase, Exception ex)
        {
            string msg = string.Empty;
            Exception iex = ex;
            while (iex != null)
            {
                msg += (msg == string.Empty ? string.Empty : "; ") + iex.Message;
                iex = iex.InnerException;
            }
            Log.Error(context?.PackageName + ":" + type.Name + "." + methodBase.Name + "()", msg);
            return msg;
        }
    }
}
