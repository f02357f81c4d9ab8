/*
 * Shows the settings screen and keeps device addresses in step with what the user enters. The
 * address fields stay disabled until the first Set_Config reply fills them. A user change is sent
 * to the device at once and marked as pending by a _set flag. Each later Set_Config compares the
 * reported value with the pending one: it sends the value again on a mismatch and clears the flag
 * on a match. Calibration and distance reset are sent only after a confirmation dialog.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Preferences;
using Android.Views;
using Android.Widget;

namespace MW_App
{
    public class MyPreferenceFragment : PreferenceFragment
    {
        /// <summary>
        /// Static, so they are shared by all instances; each OnCreate reassigns them from the
        /// current preference tree.
        /// </summary>
        private static EditTextPreference txt_LocoAddress;
        private static EditTextPreference txt_DCC_Address;
        private static CheckBoxPreference chk_Lok_Address_Auto;
        private static Preference cmd_Calibration;
        private static Preference cmd_ResetDistance;

        /// <summary>
        /// The last value entered or reported for each setting; Set_Config compares these against
        /// the device's reply.
        /// </summary>
        public UInt32 New_DCC_Address;
        public UInt32 New_Lok_Address;
        public Boolean New_Lok_Address_Auto;

        /// <summary>
        /// True while a user change awaits confirmation. While set, Set_Config does not overwrite
        /// the field with the reported value.
        /// </summary>
        private Boolean New_DCC_Address_set;
        private Boolean New_Lok_Address_set;


        /// <summary>
        /// Parameterless, so the system can also recreate the fragment; the dialogs here use the
        /// fragment's own Activity.
        /// </summary>
        public MyPreferenceFragment()
        {
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The preference tree must be loaded before any FindPreference call below.
            AddPreferencesFromResource(Resource.Xml.PreferenceControl);

            New_DCC_Address = 0;
            New_Lok_Address = 0;


            txt_LocoAddress = (EditTextPreference)FindPreference ("LocoAddress");
            // Disabled until Set_Config delivers the current device values.
            txt_LocoAddress.Enabled = false;
            txt_LocoAddress.PreferenceClick += Txt_LocoAddress_PreferenceClick;
            

            txt_DCC_Address = (EditTextPreference)FindPreference ("DCC_Address");
            txt_DCC_Address.Enabled = false;
            txt_DCC_Address.PreferenceClick += Txt_DCC_Address_PreferenceClick;
            chk_Lok_Address_Auto = (CheckBoxPreference)FindPreference ("Loco_Address_Auto");
            chk_Lok_Address_Auto.Enabled = false;

            cmd_Calibration = FindPreference ("Calibration");
            cmd_ResetDistance= FindPreference ("ResetDistance");

            EditTextPreference Firmware = (EditTextPreference) FindPreference ("Firmware");
            Firmware.Enabled = false;

            EditTextPreference MW_Firmware = (EditTextPreference) FindPreference ("MW_Firmware");
            MW_Firmware.Enabled = false;

            txt_DCC_Address.PreferenceChange += Txt_DCC_Address_PreferenceChange;
            txt_LocoAddress.PreferenceChange += Txt_LocoAddress_PreferenceChange;
            chk_Lok_Address_Auto.PreferenceChange += Chk_Lok_Address_Auto_PreferenceChange;
            cmd_Calibration.PreferenceClick += Cmd_Calibration_PreferenceClick;
            cmd_ResetDistance.PreferenceClick += Cmd_ResetDistance_PreferenceClick;


            // Asks the device for its settings; the values arrive later through
            // MainActivity.Set_Config.
            MainActivity.Udp_Transfer.Send_Read_Config ();
        }

        private void Txt_LocoAddress_PreferenceClick (object sender, Preference.PreferenceClickEventArgs e)
        {
            // Preloads the edit box with the pending or last reported value and puts the cursor at
            // its end.
            txt_LocoAddress.EditText.SetText(New_Lok_Address.ToString("0"), TextView.BufferType.Normal);
            txt_LocoAddress.EditText.SetSelection (txt_LocoAddress.EditText.Length ());
        }

        private void Txt_DCC_Address_PreferenceClick (object sender, Preference.PreferenceClickEventArgs e)
        {
            txt_DCC_Address.EditText.SetText(New_DCC_Address.ToString("0"), TextView.BufferType.Normal);
            txt_DCC_Address.EditText.SetSelection (txt_DCC_Address.EditText.Length ());
        }

        private void Cmd_ResetDistance_PreferenceClick (object sender, Preference.PreferenceClickEventArgs e)
        {
            new AlertDialog.Builder(this.Activity)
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

        private void Cmd_Calibration_PreferenceClick (object sender, Preference.PreferenceClickEventArgs e)
        {
            new AlertDialog.Builder(this.Activity)
                .SetPositiveButton (Resource.String.OK, (sender, args) =>
                            {
                                MainActivity.Udp_Transfer.Send_Calibration();
                            })
                .SetNegativeButton(Resource.String.Cancel, (sender, args) =>
                            {
                            })
                .SetMessage(Resource.String.QCalibrate)
                .SetTitle("?")
                .SetCancelable(false)
                .Show();

        }





        /// <summary>
        /// Runs before the checkbox stores its new state, so Checked == false means auto is being
        /// turned on. In that case the address field is locked and flag 1 is sent; otherwise it is
        /// unlocked and flag 0 is sent. Convert.ToUInt16 throws if the address text is empty or not
        /// a number.
        /// </summary>
        private void Chk_Lok_Address_Auto_PreferenceChange (object sender, Preference.PreferenceChangeEventArgs e)
        {
                New_Lok_Address = Convert.ToUInt16(txt_LocoAddress.Text, 10);
                New_Lok_Address_set = true;

                if (chk_Lok_Address_Auto.Checked == false)
                {
                    txt_LocoAddress.Enabled = false;

                    New_Lok_Address_Auto = true;
                    MainActivity.Udp_Transfer.Send_Lok_Address(New_Lok_Address, 1);
            }
            else
            {
                txt_LocoAddress.Enabled = true;

                New_Lok_Address_Auto = false;
                MainActivity.Udp_Transfer.Send_Lok_Address(New_Lok_Address, 0);
            }

        }

        private void Txt_LocoAddress_PreferenceChange (object sender, Preference.PreferenceChangeEventArgs e)
        {
            // A 16-bit number; an empty or larger entry is refused and not stored.
            if (!UInt16.TryParse((string)e.NewValue, out UInt16 Address))
            {
                e.Handled = false;
                return;
            }
            New_Lok_Address = Address;
            New_Lok_Address_set = true;

            txt_LocoAddress.Summary = New_Lok_Address.ToString("0");

            // The flag follows the checkbox: 1 when auto is on, 0 when off.
            if (chk_Lok_Address_Auto.Checked == true)
            {
                MainActivity.Udp_Transfer.Send_Lok_Address (New_Lok_Address, 1);
            }
            else
            {
                MainActivity.Udp_Transfer.Send_Lok_Address (New_Lok_Address, 0);
            }

        }

        private void Txt_DCC_Address_PreferenceChange (object sender, Preference.PreferenceChangeEventArgs e)
        {
            // Same 16-bit parse as the loco address; a refused entry is neither stored nor sent.
            if (!UInt16.TryParse((string)e.NewValue, out UInt16 Address))
            {
                e.Handled = false;
                return;
            }
            New_DCC_Address = Address;
            New_DCC_Address_set = true;

            txt_DCC_Address.Summary = New_DCC_Address.ToString("0");
            MainActivity.Udp_Transfer.Send_DCC_Address (New_DCC_Address);

        }

        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container,Bundle savedInstanceState)
        {
            return base.OnCreateView (inflater, container, savedInstanceState);
        }

        public Byte UnitFormat
        {
            // The list preference stores its choice as a string, which is parsed as a base-10
            // byte.
            get{ return Convert.ToByte(((ListPreference)FindPreference ("Unitformat")).Value, 10); }
        }

        /// <summary>
        /// Reconciles the device's report with pending user changes. Example: the user entered DCC
        /// address 5 and the device reports 3, so 5 is sent again; when a later report shows 5, the
        /// flag clears and later reports update the field directly.
        /// </summary>
        public void Set_Config(UInt32 DCC_Address, UInt32 Lok_Address, bool Lok_Address_Auto, String MW_Firmware)
        {
            EditTextPreference MW_FW = (EditTextPreference)FindPreference ("MW_Firmware");
            MW_FW.Summary = MW_Firmware;

            // With no pending change, the reported value is shown, remembered and the field is
            // enabled.
            if (New_DCC_Address_set == true)
            {
                if (New_DCC_Address != DCC_Address)
                {
                    MainActivity.Udp_Transfer.Send_DCC_Address (New_DCC_Address);
                }
                else
                {
                    New_DCC_Address_set = false;
                }

            }
            else
            {
                txt_DCC_Address.Text = DCC_Address.ToString ("0");
                txt_DCC_Address.Summary = DCC_Address.ToString ("0");

                New_DCC_Address = DCC_Address;
                txt_DCC_Address.Enabled = true;
            }



            if (New_Lok_Address_set == true)
            {
                // A pending loco change is still unconfirmed if either the address or the auto
                // flag differs from the report.
                if ((New_Lok_Address != Lok_Address) || (New_Lok_Address_Auto != Lok_Address_Auto))
                {
                    if (New_Lok_Address_Auto)
                    {
                        MainActivity.Udp_Transfer.Send_Lok_Address (New_Lok_Address, 1);
                    }
                    else
                    {
                        MainActivity.Udp_Transfer.Send_Lok_Address (New_Lok_Address, 0);
                    }

                }
                else
                {
                    New_Lok_Address_set = false;
                }
            }
            else
            {
                txt_LocoAddress.Text = Lok_Address.ToString ("0");
                txt_LocoAddress.Summary = Lok_Address.ToString ("0");

                New_Lok_Address = Lok_Address;

                // Auto on locks the address field, since the address is not entered by hand then.
                chk_Lok_Address_Auto.Checked = Lok_Address_Auto;
                if (Lok_Address_Auto)
                {
                    txt_LocoAddress.Enabled = false;
                }
                else
                {
                    txt_LocoAddress.Enabled = true;
                }

                // The checkbox is enabled only once a report has been applied without a pending
                // change.
                chk_Lok_Address_Auto.Enabled = true;
            }

        }


    }
}
