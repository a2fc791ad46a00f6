// Stands in for android.app.Activity: a context with a window and the lifecycle callbacks the
// system calls (through ActivityLauncher here).
using Android.Content.Res;
using Android.OS;

namespace Android.App
{
    public class Activity : Android.Content.Context
    {
        public Android.Views.Window Window { get; } = new Android.Views.Window();

        internal int ThemeResId { get; private set; }

        public bool IsFinishing { get; private set; }

        public void SetTheme(int resid)
        {
            ThemeResId = resid;
        }

        public void Recreate()
        {
            Finish();
            ActivityLauncher.Launch(GetType());
        }

        /// <summary>
        /// Only sets IsFinishing in this stub; on Android, finishing also runs the activity's
        /// pause, stop and destroy callbacks.
        /// </summary>
        public void Finish()
        {
            IsFinishing = true;
        }

        public virtual void OnBackPressed()
        {
            Finish();
        }

        public virtual void OnConfigurationChanged(Configuration newConfig)
        {
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        internal void PerformCreate(Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState);
        }

        internal void PerformStart()
        {
            OnStart();
        }
    }
}
