/*
 * Runs the app's only screen, switching in place between the sensor list and a settings fragment.
 * SensorData, the UDP link and the current view are static, so they outlive activity recreation;
 * OnCreate builds the first two only when they are null. Units and visibility are kept in default
 * shared preferences. They are saved before the settings view opens and reapplied to SensorData
 * when the user returns, whether by the Back button or the system back key. Set_Config mirrors
 * device settings into preferences and, while settings are shown, passes them on to the fragment.
 */
using System;
using System.Collections.Generic;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Net.Wifi;
using Android.Preferences;
using Android.Net;
using Java.Interop;



namespace MW_App
{
    [Activity(Label = "@string/ApplicationName", MainLauncher = true, Icon = "@drawable/icon", Theme = "@style/Theme.Custom", ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : Activity
    {
        /// <summary>
        /// The two screens this activity swaps between using SetContentView.
        /// </summary>
        enum eView { VIEW_SENSORDATA, VIEW_CONFIG };
             
        /// <summary>
        /// Width of the list view, used by the adapter as the limit for shrinking text.
        /// MListView_LayoutChange sets it.
        /// </summary>
        public static float MaxTextWidth;
        /// <summary>
        /// Start sizes in px. The adapter only lowers them, and MListView_LayoutChange puts them
        /// back to 200 when the width changes.
        /// </summary>
        public  static float HeaderFontsize = 200.0f;
        public  static float ValueFontsize = 200.0f;

        /// <summary>
        /// Static, so a recreated activity reopens whichever view was shown last.
        /// </summary>
        private static eView Current_View = eView.VIEW_SENSORDATA; 
        private ListView mListView;

        /// <summary>
        /// Static, so data and the UDP link survive activity recreation; the link is built again
        /// only after Back has closed it.
        /// </summary>
        public static SensorData SensorData;
        public static UDP_Transfer Udp_Transfer;
        /// <summary>
        /// Kept so the return to the sensor view can read the unit format chosen in the fragment.
        /// </summary>
        private static MyPreferenceFragment mPreferenceFragment;

        /// <summary>
        /// Each call replaces the whole content view. The list branch attaches handlers to the
        /// freshly inflated ListView and shares SensorData's adapter. The config branch adds a new
        /// fragment into frameLayout1.
        /// </summary>
        private void SetView(eView View)
        {
            switch (View)
            {
                case eView.VIEW_SENSORDATA:
                {
                    SetContentView (Resource.Layout.Main);

                    this.mListView = FindViewById<ListView> (Resource.Id.listView1);
                    this.mListView.ItemClick += OnListItemClick;
                    mListView.ItemLongClick += MListView_ItemLongClick;
                    this.mListView.Adapter = SensorData.ListAdapter;
                    SensorData.Refresh();
                    break;
                }

                case eView.VIEW_CONFIG:
                {
                    SetContentView (Resource.Layout.Config);
                    mPreferenceFragment = new MyPreferenceFragment ();

                    var fragmentTransaction = FragmentManager.BeginTransaction ();
                    fragmentTransaction.Add (Resource.Id.frameLayout1, mPreferenceFragment);
                    fragmentTransaction.Commit ();
                    break;
                }
            }
            // Recorded after the switch, so OnBackPressed and Set_Config act on the view now
            // shown.
            Current_View = View;
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            ISharedPreferences prefs = PreferenceManager.GetDefaultSharedPreferences (this);
            ISharedPreferencesEditor preferencesEditor = prefs.Edit ();
            WifiManager mWifiManager = (WifiManager)GetSystemService (Context.WifiService);

            // Turns Wi-Fi on at every start.
            mWifiManager.SetWifiEnabled (true);


            // On first start, the strings "0" through "3" are stored as the default Visible set,
            // and FirstStart is cleared so later starts keep the user's choice.
            if (prefs.GetBoolean("FirstStart", true) == true)
            {
                string[] PrefStrings = new string[4];
                for (Byte i=0; i < 4; i++)
                {
                    PrefStrings[i] = i.ToString("0");
                }


                preferencesEditor.PutStringSet ("Visible", PrefStrings);
                preferencesEditor.PutBoolean ("FirstStart", false);

                preferencesEditor.Apply ();
            }

            if (SensorData == null)
            {
                SensorData = new SensorData(this);
            }

            if (Udp_Transfer == null)
            {
                // Starts discovery of the wagon at the first start and after Back closed the link,
                // after SensorData exists, since it receives SensorData.
                Udp_Transfer = new UDP_Transfer (ref SensorData, this); 
                Udp_Transfer.Discover (true);
            }

            // Reopens the stored view. When that view is the config view, the list setup below is
            // skipped.
            SetView (Current_View);


            if (Current_View == eView.VIEW_SENSORDATA)
            {
                // Width tracking is registered on the list view created here.
                mListView.LayoutChange += MListView_LayoutChange;

                // The unit format is stored as a string. Convert.ToByte with base 10 throws on a
                // value that is not a number.
                byte Unit = Convert.ToByte(prefs.GetString("Unitformat", "0"), 10);
                IEnumerable<string> visibles = prefs.GetStringSet ("Visible", null);

                // Visibility and the saved speed and distance units are applied before the unit
                // format.
                SensorData.Set_Visible (visibles, prefs.GetInt ("LastSpeedUnit", 0), prefs.GetInt ("LastDistanceUnit", 0));
                SensorData.UnitFormat (Unit);
            }
            
        }

        /// <summary>
        /// Acts only when the width really changed: font sizes restart at 200 and a refresh lets
        /// the adapter shrink them again for the new width.
        /// </summary>
        void MListView_LayoutChange (object sender, View.LayoutChangeEventArgs e)
        {
            if (mListView.Width != MaxTextWidth)
            {
                HeaderFontsize = 200.0f;
                ValueFontsize = 200.0f;
                MaxTextWidth = mListView.Width;
                SensorData.Refresh ();
            }
        }

        /// <summary>
        /// The row position is cast to Byte and passed to SensorData, which picks the item. The
        /// handler runs on the UI thread, so it notifies the adapter directly.
        /// </summary>
        void OnListItemClick (object sender, AdapterView.ItemClickEventArgs e)
        {
            SensorData.ChangeUnit((Byte)e.Position);
            SensorData.ListAdapter.NotifyDataSetChanged ();
        }

        /// <summary>
        /// Only distance rows react. A dialog that cannot be dismissed asks for confirmation; OK
        /// sends the reset and Cancel does nothing.
        /// </summary>
        void MListView_ItemLongClick (object sender, AdapterView.ItemLongClickEventArgs e)
        {
            if (SensorData.GetValueType((Byte)e.Position) == Item.eValueType.DISTANCE)
            {
                new AlertDialog.Builder(this)
                    .SetPositiveButton (Resource.String.OK, (sender, args) =>
                            {
                                MainActivity.Udp_Transfer.Send_ResetDistance ();
                            })
                    .SetNegativeButton(Resource.String.Cancel, (sender, args) =>
                            {
                            })
                    .SetMessage(Resource.String.QResetDistance)
                    .SetTitle("?")
                    .SetCancelable(false)
                    .Show();
            }
        }

        /// <summary>
        /// Export makes the method callable by name from a layout's onClick attribute.
        /// </summary>
        [Export("btnPropertiesClick")]
        public void btnPropertiesClick(View v)
        {

            ISharedPreferences prefs = PreferenceManager.GetDefaultSharedPreferences (this);
            ISharedPreferencesEditor preferencesEditor = prefs.Edit ();

            // Units are saved before leaving, since Set_Visible reloads them when coming back; a
            // hidden row keeps its stored unit.
            if (SensorData.iDistance != null)
                preferencesEditor.PutInt ("LastDistanceUnit", SensorData.DistanceUnit);
            if (SensorData.iSpeed != null)
                preferencesEditor.PutInt ("LastSpeedUnit", SensorData.SpeedUnit);

            preferencesEditor.Apply ();

            // Opens the settings view after the units are stored.
            SetView (eView.VIEW_CONFIG);
        }

        [Export("btnScreenLeftClick")]
        public void btnScreenLeftClick(View v)
        {
            Udp_Transfer.Send_ScreenPrevious ();
        }

        [Export("btnScreenRightClick")]
        public void btnScreenRightClick(View v)
        {
            Udp_Transfer.Send_ScreenNext ();
        }

        [Export("btnBackClick")]
        public void btnBackClick(View v)
        {
            ISharedPreferences prefs = PreferenceManager.GetDefaultSharedPreferences (this);

            IEnumerable<string> visibles = prefs.GetStringSet ("Visible", null);

            // Applies the visibility and units saved in preferences, then the unit format from the
            // fragment's list, before showing the list again; OnBackPressed does the same from the
            // config view.
            SensorData.Set_Visible (visibles, prefs.GetInt ("LastSpeedUnit", 0), prefs.GetInt ("LastDistanceUnit", 0));
            SensorData.UnitFormat (mPreferenceFragment.UnitFormat);
            SetView (eView.VIEW_SENSORDATA);
        }

        public override void OnBackPressed()
        {
            switch (Current_View)
            {
                case eView.VIEW_SENSORDATA:
                    // Closing the link and clearing it makes the next OnCreate build a new one and
                    // start discovery again.
                    Udp_Transfer.Close ();
                    Udp_Transfer = null;
                    base.OnBackPressed();
                    break;
                case eView.VIEW_CONFIG:

                    ISharedPreferences prefs = PreferenceManager.GetDefaultSharedPreferences (this);

                    IEnumerable<string> visibles = prefs.GetStringSet ("Visible", null);
                    SensorData.Set_Visible (visibles, prefs.GetInt ("LastSpeedUnit", 0), prefs.GetInt ("LastDistanceUnit", 0));
                    SensorData.UnitFormat (mPreferenceFragment.UnitFormat);
                    SetView (eView.VIEW_SENSORDATA);
                    break;
            }
        }


        /// <summary>
        /// Each changed value is written and applied on its own. The empty-string defaults make the
        /// first call always store both addresses. The fragment receives the values only while the
        /// config view is shown, posted through RunOnUiThread so the call may come from any thread.
        /// </summary>
        public void Set_Config(UInt32 DCC_Address, UInt32 Lok_Address, bool Lok_Address_Auto, String MW_Firmware)
        {

            ISharedPreferences prefs = PreferenceManager.GetDefaultSharedPreferences (this);
            ISharedPreferencesEditor preferencesEditor = prefs.Edit ();

                if (prefs.GetString ("LocoAddress", "") != Lok_Address.ToString ("0"))
                {
                    preferencesEditor.PutString ("LocoAddress", Lok_Address.ToString ("0"));
                    preferencesEditor.Apply ();
                }

                if (prefs.GetString ("DCC_Address", "") != DCC_Address.ToString ("0"))
                {
                    preferencesEditor.PutString ("DCC_Address", DCC_Address.ToString ("0"));
                    preferencesEditor.Apply ();
                }

                if (prefs.GetBoolean ("Loco_Address_Auto", true) != Lok_Address_Auto)
                {
                    preferencesEditor.PutBoolean ("Loco_Address_Auto", Lok_Address_Auto);
                    preferencesEditor.Apply ();
                }

                if (Current_View == eView.VIEW_CONFIG)
                {
                    RunOnUiThread (() =>
                        {
                            mPreferenceFragment.Set_Config(DCC_Address, Lok_Address, Lok_Address_Auto, MW_Firmware);
                        });
                }
        }
        }
    }
