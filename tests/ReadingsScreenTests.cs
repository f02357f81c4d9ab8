/*
 * Starts the app with a fresh or prepared preferences folder and no wagon. Each test drives it
 * with text commands such as "tap N", "long N", "click ID" and "back", then waits for the rendered
 * screen text. Together the tests check the stored defaults, unit cycling on row taps, arrows that
 * do nothing without a wagon, and the app ending on back.
 */
using System.IO;
using System.Text.Json;
using Xunit;

namespace MW_App.Tests
{
    /// <summary>
    /// The readings screen without a wagon, through MainActivity as the Android stand-in starts it.
    /// </summary>
    public class ReadingsScreenTests
    {
        /// <summary>
        /// These are the four default rows with every reading at zero. A non-clickable view renders
        /// as "text (size px)", and with four rows both the label and the value are 120 px.
        /// </summary>
        const string FourRows = "row 0: Speed (120 px) | 0.0 cm/s (120 px)\nrow 1: Distance (120 px) | 0 cm (120 px)\nrow 2: Grade (120 px) | 0.0% (120 px)\nrow 3: Slope (120 px) | 0.0% (120 px)\n";

        [Fact]
        public void First_start_stores_the_defaults_and_a_second_start_keeps_the_stored_set()
        {
            string preferences = Started.NewPreferences();
            using (var app = Started.App(preferences))
            {
                app.WaitFor("Wi-Fi on\n" + FourRows);
            }
            var stored = Started.Stored(preferences);
            Assert.False(stored.GetProperty("FirstStart").GetBoolean());
            Assert.Equal(new[] { "0", "1", "2", "3" }, stored.GetProperty("Visible").Deserialize<string[]>());

            // A hand-written preferences file with Visible ["5","1"] leads to a Distance row, then
            // a Rail voltage row. With two rows the label is 80 px and the value 200 px. The
            // trailing "[" requires a clickable view's rendering to follow the rows.
            File.WriteAllText(Path.Combine(preferences, "preferences.json"), "{\"FirstStart\":false,\"Visible\":[\"5\",\"1\"]}");
            using (var app = Started.App(preferences))
            {
                app.WaitFor("row 0: Distance (80 px) | 0 cm (200 px)\nrow 1: Rail voltage (80 px) | 0.0V (200 px)\n[");
            }
        }

        [Fact]
        public void Tapping_a_row_cycles_its_unit_and_only_distance_answers_a_long_press()
        {
            using var app = Started.App(Started.NewPreferences());
            app.WaitFor(FourRows);
            // Three taps on the speed row go through m/s and km/h (H0) and then back to cm/s.
            foreach (string unit in new[] { "0.00 m/s", "0.0 km/h (H0)", "0.0 cm/s" })
            {
                app.Send("tap 0");
                app.WaitFor("Speed (120 px) | " + unit + " (");
            }
            foreach (string unit in new[] { "0.00 m", "0.00 km (H0)", "0 cm" })
            {
                app.Send("tap 1");
                app.WaitFor("Distance (120 px) | " + unit + " (");
            }
            int screens = app.Screens;
            // Taps on grade and slope and long presses on speed and grade are expected to change
            // nothing shown. The last tap, whose text is awaited, shows that the earlier commands
            // had already been handled.
            app.Send("tap 2", "tap 3", "long 0", "long 2", "tap 0");
            Assert.DoesNotContain("dialog", app.WaitFor("0.00 m/s"));
            // Only the final tap is expected to produce a new screen.
            Assert.Equal(screens + 1, app.Screens);
        }

        [Fact]
        public void The_arrows_do_nothing_while_no_wagon_has_answered()
        {
            using var app = Started.App(Started.NewPreferences());
            app.WaitFor(FourRows);
            // The tap after the arrow clicks is awaited so that the clicks are known to have been
            // handled while the readings screen stayed in place.
            app.Send("click imageView1", "click imageView2", "tap 0");
            app.WaitFor("0.00 m/s");
        }

        [Fact]
        public void Back_on_the_readings_screen_closes_the_link_and_the_app_ends()
        {
            using var app = Started.App(Started.NewPreferences());
            app.WaitFor(FourRows);
            app.Send("back");
            Assert.True(app.Exits());
        }
    }
}
