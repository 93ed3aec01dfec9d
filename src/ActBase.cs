/*
 * Every activity that derives from ActBase gets its base context rebuilt for the language stored
 * in the app's default preferences, so its resources resolve in that language.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using System;
using Android.Content;
using Android.Support.V4.View;
using Android.Support.V4.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Media;
using Norvinia.Mobile;
using System.Data;
using Java.Text;
using Android.Text;
using Android.Text.Method;
using Shared;

namespace Norvinia
{
    [Activity]
    public class ActBase: Android.Support.V7.App.AppCompatActivity
    {
        protected override void AttachBaseContext(Context @base)
        {
            // The preference key and default value are read from the unwrapped context, and the
            // locale only applies because the wrapped context is what reaches
            // base.AttachBaseContext.
            Context context = ContextWrapperLocale.Wrap(@base, @base.Resources.GetString(Resource.String.CfgJezikKey), @base.Resources.GetString(Resource.String.CfgJezikDefaultValue));
            base.AttachBaseContext(context);
        }
    }
}
