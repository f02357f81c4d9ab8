// Stand-in for Android's Android.App (Xamarin's Mono.Android), not Android's own code: only the
// members that MW_App calls, written from its callers. Host.cs plays the device.
using System;
using System.Threading;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    public class Activity : Context
    {
        /// <summary>
        /// The view tree that SetContentView inflated; the device lays it out and prints it.
        /// </summary>
        internal View Content;

        public FragmentManager FragmentManager { get { return new FragmentManager(this); } }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        internal void Create()
        {
            OnCreate(null);
        }

        public void SetContentView(int layoutResID)
        {
            Content = LayoutInflater.From(this).Inflate(layoutResID, null, false);
        }

        public T FindViewById<T>(int id) where T : View
        {
            return Content.FindViewById<T>(id);
        }

        public object GetSystemService(string name)
        {
            return name == WifiService ? Host.Wifi : null;
        }

        public void RunOnUiThread(Action action)
        {
            Host.Ui.Run(action);
        }

        /// <summary>
        /// Finishes the activity, which ends the app: the UI thread stops.
        /// </summary>
        public virtual void OnBackPressed()
        {
            Host.Ui.Quit();
        }
    }

    public static class Application
    {
        /// <summary>
        /// Posts onto the UI thread.
        /// </summary>
        public static SynchronizationContext SynchronizationContext { get { return Host.Ui; } }
    }

    public class AlertDialog
    {
        internal string Title, Message, PositiveText, NegativeText;
        internal EventHandler<DialogClickEventArgs> Positive, Negative;
        internal bool Cancelable = true;

        /// <summary>
        /// The edit box of a preference's dialog; null for a plain alert.
        /// </summary>
        internal EditText Box;

        public class Builder
        {
            readonly Context context;
            readonly AlertDialog dialog = new AlertDialog();

            public Builder(Context context)
            {
                this.context = context;
            }

            public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.PositiveText = context.GetString(textId);
                dialog.Positive = handler;
                return this;
            }

            public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.NegativeText = context.GetString(textId);
                dialog.Negative = handler;
                return this;
            }

            public Builder SetMessage(int messageId)
            {
                dialog.Message = context.GetString(messageId);
                return this;
            }

            public Builder SetTitle(string title)
            {
                dialog.Title = title;
                return this;
            }

            public Builder SetCancelable(bool cancelable)
            {
                dialog.Cancelable = cancelable;
                return this;
            }

            public AlertDialog Show()
            {
                Host.Dialog = dialog;
                return dialog;
            }
        }
    }

    public class Fragment
    {
        /// <summary>
        /// The activity the fragment was added to.
        /// </summary>
        public Activity Activity { get; internal set; }

        public virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return null;
        }
    }

    public class FragmentManager
    {
        readonly Activity activity;

        internal FragmentManager(Activity activity)
        {
            this.activity = activity;
        }

        public FragmentTransaction BeginTransaction()
        {
            return new FragmentTransaction(activity);
        }
    }

    public class FragmentTransaction
    {
        readonly Activity activity;
        int containerViewId;
        Fragment fragment;

        internal FragmentTransaction(Activity activity)
        {
            this.activity = activity;
        }

        public FragmentTransaction Add(int containerViewId, Fragment fragment)
        {
            this.containerViewId = containerViewId;
            this.fragment = fragment;
            return this;
        }

        /// <summary>
        /// As on Android the transaction runs later on the UI thread: the fragment's OnCreate, then
        /// OnCreateView, whose view goes into the container.
        /// </summary>
        public int Commit()
        {
            Host.Ui.Post(_ =>
            {
                fragment.Activity = activity;
                fragment.OnCreate(null);
                ViewGroup container = activity.FindViewById<ViewGroup>(containerViewId);
                container.AddView(fragment.OnCreateView(LayoutInflater.From(activity), container, null));
            }, null);
            return 0;
        }
    }
}
