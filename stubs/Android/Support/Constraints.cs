// Stand-in for Xamarin.Android.Support.Constraint.Layout (Android.Support.Constraints): the layout as a plain view group.
using Android.Content;
using Android.Runtime;
using Android.Views;

namespace Android.Support.Constraints
{
    [Register("android/support/constraint/ConstraintLayout")]
    public partial class ConstraintLayout : ViewGroup
    {
        public ConstraintLayout(Context context) : base(context)
        {
        }
    }
}
