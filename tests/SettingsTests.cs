/*
 * Opens the settings screen from the readings screen with "click button1". The link partner is
 * either the separate wagon program, whose printed lines are awaited, or a PlayedWagon driven byte
 * by byte. Preferences render as "pref KEY: title = value (summary)", with "[disabled]" appended
 * when they cannot be edited. Unit format and visible rows take effect when the settings screen is
 * left. Address edits go to the wagon as commands.
 */
using Xunit;

namespace MW_App.Tests
{
    /// <summary>
    /// The settings screen: MainActivity and MyPreferenceFragment as the Android stand-in joins
    /// them, with the wagon stand-in, or a wagon played by the test, on loopback.
    /// </summary>
    public class SettingsTests
    {
        /// <summary>
        /// These are the wagon's default addresses, 3 and 3, with auto off. They show this way only
        /// after a config reply has arrived; before it, the fields are empty and disabled (see the
        /// last test).
        /// </summary>
        const string Addresses = "pref DCC_Address: DCC address = 3 (3)\npref LocoAddress: Loco address = 3 (3)\npref Loco_Address_Auto: Loco address automatic = False\n";

        static void OpenSettings(Started app)
        {
            // A speed of 123.4 cm/s on screen means readings from the wagon have arrived, so the
            // link is up before settings open.
            app.WaitFor("| 123.4 cm/s (");
            app.Send("click button1");
            app.WaitFor(Addresses);
        }

        [Fact]
        public void Properties_saves_the_units_and_shows_the_wagons_config()
        {
            string preferences = Started.NewPreferences();
            using var wagon = Started.Wagon("--firmware", "2.3.4");
            using var app = Started.App(preferences);
            app.WaitFor("Speed");
            // One tap leaves speed on unit 1 and two taps leave distance on unit 2; these are the
            // stored values checked below.
            app.Send("tap 0", "tap 1", "tap 1", "click button1");

            app.WaitFor(Addresses, "pref MW_Firmware: Wagon firmware (2.3.4) [disabled]");
            Assert.Equal(1, Started.Stored(preferences).GetProperty("LastSpeedUnit").GetInt32());
            Assert.Equal(2, Started.Stored(preferences).GetProperty("LastDistanceUnit").GetInt32());
        }

        [Fact]
        public void An_entered_DCC_address_goes_to_the_wagon_and_one_too_large_is_refused()
        {
            using var wagon = Started.Wagon(WagonTests.Readings.Split(' '));
            using var app = Started.App(Started.NewPreferences());
            OpenSettings(app);
            // 70000 does not fit the two-byte address field and must not be taken. Only 1234 is
            // expected at the wagon and in the summary.
            app.Send("pref DCC_Address 70000", "pref DCC_Address 1234");
            wagon.WaitForLine("DCC address 1234");
            app.WaitFor("pref DCC_Address: DCC address = 1234 (1234)\n");
        }

        [Fact]
        public void A_loco_address_and_auto_go_to_the_wagon_and_auto_disables_the_address_and_one_too_large_is_refused()
        {
            using var wagon = Started.Wagon(WagonTests.Readings.Split(' '));
            using var app = Started.App(Started.NewPreferences());
            OpenSettings(app);
            // 77 is sent with auto off. Switching auto on sends the same address again with auto
            // on, and the address field then becomes disabled.
            app.Send("pref LocoAddress 70000", "pref LocoAddress 77");
            wagon.WaitForLine("loco address 77, auto off");
            app.Send("pref Loco_Address_Auto");
            wagon.WaitForLine("loco address 77, auto on");
            app.WaitFor("pref LocoAddress: Loco address = 77 (77) [disabled]\npref Loco_Address_Auto: Loco address automatic = True\n");
        }

        [Fact]
        public void Calibration_and_distance_reset_ask_first_and_send_only_after_OK()
        {
            using var wagon = Started.Wagon(WagonTests.Readings.Split(' '));
            using var app = Started.App(Started.NewPreferences());
            OpenSettings(app);
            app.Send("pref Calibration");
            app.WaitFor("dialog ?: Set the present grade and slope to zero?");
            // The reset is confirmed after the calibration was cancelled. So once the wagon has
            // printed "reset distance", no "calibrate" line is expected.
            app.Send("cancel", "pref ResetDistance");
            app.WaitFor("dialog ?: Reset the distance to zero?");
            app.Send("ok");
            wagon.WaitForLine("reset distance");
            Assert.Equal(0, wagon.Printed("calibrate"));

            app.Send("pref Calibration", "ok");
            wagon.WaitForLine("calibrate");
            app.Send("click button1");
            // After calibration the present grade and slope count as zero, so both rows read 0.0%.
            app.WaitFor("Grade (120 px) | 0.0% (", "Slope (120 px) | 0.0% (");
        }

        [Fact]
        public void Unit_format_and_visible_rows_apply_on_leaving_and_show_when_opened_again()
        {
            string preferences = Started.NewPreferences();
            using var wagon = Started.Wagon(WagonTests.Readings.Split(' '));
            using var app = Started.App(preferences);
            app.WaitFor("| 123.4 cm/s (");
            app.Send("tap 0", "tap 1", "tap 1");
            OpenSettings(app);
            // With format 1, speed unit 1 is fps: 123.4 cm/s is 1.234 m/s, and 1.234 × 3.28 gives
            // 4.05 fps. Visible 5,0,4 shows speed, loco speed and rail voltage in that fixed
            // order.
            app.Send("pref Unitformat 1", "pref Visible 5,0,4", "click button1");
            string screen = app.WaitFor("row 0: Speed (", "| 4.05 fps (", "row 1: Loco speed (", "| 40 (", "row 2: Rail voltage (", "| 16.0V (");
            Assert.DoesNotContain("row 3", screen);

            app.Send("click button1");
            app.WaitFor("pref Unitformat: Unit format = 1\npref Visible: Visible readings = 5,0,4\n");
            // Leaving with back applies the changes just as the button does. Distance keeps its
            // saved unit 2, so the single row shows km (H0).
            app.Send("pref Unitformat 0", "pref Visible 1", "back");
            Assert.DoesNotContain("row 1", app.WaitFor("row 0: Distance (", " km (H0) ("));

            app.Send("click button1");
            app.WaitFor("pref Unitformat: Unit format = 0\npref Visible: Visible readings = 1\n");
            // Switching the unit format twice leaves the saved speed and distance units unchanged.
            Assert.Equal(1, Started.Stored(preferences).GetProperty("LastSpeedUnit").GetInt32());
            Assert.Equal(2, Started.Stored(preferences).GetProperty("LastDistanceUnit").GetInt32());
        }

        [Fact]
        public void Set_Config_resends_a_pending_edit_until_the_wagon_reports_it_then_takes_the_wagons_values()
        {
            using var wagon = new PlayedWagon();
            using var app = Started.App(Started.NewPreferences());
            wagon.Bind(app);
            app.Send("click button1");
            // Opening settings makes the app request the config. Until the reply arrives, the
            // address fields stay empty and disabled.
            wagon.Command('`');
            app.WaitFor("pref DCC_Address: DCC address [disabled]\npref LocoAddress: Loco address [disabled]\npref Loco_Address_Auto: Loco address automatic = False [disabled]\n");
            wagon.Send(PlayedWagon.Config(3, 5, false));
            app.WaitFor("pref DCC_Address: DCC address = 3 (3)\npref LocoAddress: Loco address = 5 (5)\npref Loco_Address_Auto: Loco address automatic = False\n", "Wagon firmware (1.2.3)");

            app.Send("pref DCC_Address 1234");
            // Addresses go high byte first: 1234 is 0x04D2. A config reply that still reports 3
            // makes the app send the edit again.
            Assert.Equal(new byte[] { 0x04, 0xD2 }, wagon.Command('a')[3..5]);
            wagon.Send(PlayedWagon.Config(3, 5, false));
            Assert.Equal(new byte[] { 0x04, 0xD2 }, wagon.Command('a')[3..5]);
            app.Send("pref Loco_Address_Auto");
            // Turning auto on sends loco address 5 with auto flag 1. The edit is sent again while
            // a reply reports auto off, and it ends when a reply reports auto on.
            Assert.Equal(new byte[] { 0, 5, 1 }, wagon.Command('b')[3..6]);
            wagon.Send(PlayedWagon.Config(1234, 5, false));
            Assert.Equal(new byte[] { 0, 5, 1 }, wagon.Command('b')[3..6]);
            wagon.Send(PlayedWagon.Config(1234, 5, true));

            // With no edit pending, the wagon's reported values 7 and 9 replace the shown ones.
            wagon.Send(PlayedWagon.Config(7, 9, false));
            app.WaitFor("pref DCC_Address: DCC address = 7 (7)\npref LocoAddress: Loco address = 9 (9)\npref Loco_Address_Auto: Loco address automatic = False\n");
        }
    }
}
