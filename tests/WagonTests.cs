/*
 * Runs end-to-end checks of the app's readings screen, either against a wagon program or against a
 * wagon that the test plays packet by packet. Each test starts fresh processes through Started,
 * types commands into them and waits for screens or printed lines. Each Started is disposed at the
 * end of its using scope, which lets a killed wagon be replaced by a new one. The last test plays
 * the wagon itself to check acknowledgement, sign and reset handling at the packet level.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace MW_App.Tests
{
    /// <summary>
    /// The readings screen with a wagon: MainActivity on the Android stand-in and the wagon
    /// stand-in, or a wagon played by the test, on loopback inside the test's network namespace.
    /// </summary>
    public class WagonTests
    {
        /// <summary>
        /// Wagon settings shared by two tests; the app is expected to show speed 1234 as 123.4
        /// cm/s, grade 25 as 2.5% and slope -12 as -1.2%.
        /// </summary>
        internal const string Readings = "--speed 1234 --grade 25 --slope -12 --voltage 160 --loco -40";

        static int Distance(string screen)
        {
            // Reads the centimetre value after the Distance label; if no line matches, the empty
            // group makes int.Parse throw.
            return int.Parse(Regex.Match(screen, @"Distance \(\d+ px\) \| (\d+) cm").Groups[1].Value);
        }

        [Fact]
        public void The_app_finds_the_wagon_and_finds_it_again_when_it_comes_back()
        {
            using var app = Started.App(Started.NewPreferences());
            using (var wagon = Started.Wagon("--speed", "1234"))
            {
                wagon.WaitForLine("discovery from ");
                app.WaitFor("| 123.4 cm/s (");
            }
            // Leaving the block killed the first wagon, so a new wagon with speed 500 must be
            // found again and shown as 50.0 cm/s.
            using var again = Started.Wagon("--speed", "500");
            app.WaitFor("| 50.0 cm/s (");
        }

        [Fact]
        public void Live_readings_settle_distance_grows_a_stop_shows_at_once_and_Back_ends_the_app()
        {
            using var wagon = Started.Wagon(Readings.Split(' '));
            using var app = Started.App(Started.NewPreferences());
            int distance = Distance(app.WaitFor("| 123.4 cm/s (", "Grade (120 px) | 2.5% (", "Slope (120 px) | -1.2% ("));
            app.WaitFor(screen => Distance(screen) > distance + 50, "a longer distance");

            // Tapping field 0 switches the speed to metres per second, so 123.4 cm/s becomes 1.23
            // m/s.
            app.Send("tap 0");
            app.WaitFor("| 1.23 m/s (");
            // A zero speed typed into the wagon must reach the app's screen within the wait.
            wagon.Send("speed 0");
            app.WaitFor("| 0.00 m/s (");

            app.Send("back");
            Assert.True(app.Exits());
        }

        [Fact]
        public void Distance_resets_after_OK_and_not_after_Cancel_and_the_arrows_switch_the_wagon_screen()
        {
            using var wagon = Started.Wagon(Readings.Split(' '));
            using var app = Started.App(Started.NewPreferences());
            app.WaitFor(screen => Distance(screen) > 100, "a distance over 100 cm");
            app.Send("long 1");
            app.WaitFor("dialog ?: Reset the distance to zero?");
            app.Send("cancel", "click imageView1");
            // The reset check runs only once the click sent after Cancel has reached the wagon.
            wagon.WaitForLine("screen previous");
            Assert.Equal(0, wagon.Printed("reset distance"));
            app.Send("click imageView2");
            wagon.WaitForLine("screen next");

            app.Send("long 1", "ok");
            wagon.WaitForLine("reset distance");
            app.WaitFor("Distance (120 px) | 0 cm (");
            app.WaitFor(screen => Distance(screen) > 0, "the distance counting up");
        }

        [Fact]
        public void Receive_acks_the_expected_sequence_signs_slopes_ignores_short_packets_and_repeats_a_reset_until_distance_is_0()
        {
            using var wagon = new PlayedWagon();
            using var app = Started.App(Started.NewPreferences());
            wagon.Bind(app);
            // The acknowledgement is bytes 1 and 2 of the newest reply, low byte first.
            int Ack(List<byte[]> replies) => replies[^1][1] | (replies[^1][2] << 8);
            // A reset reply has 0x02 in the low four bits of byte 0 and a space in byte 1.
            bool Resets(List<byte[]> replies) => replies.Any(reply => (reply[0] & 0x0F) == 0x02 && reply[1] == ' ');

            int sequence = 1000;
            for (int i = 0; i < 8; i++, sequence += 27)
            {
                // Each in-order packet is acked with the next sequence, so 1000 gives 1027; after
                // eight packets, sequence is 1216.
                Assert.Equal(sequence + 27, Ack(wagon.Exchange(PlayedWagon.Data(sequence, 80, 500, -16, 16))));
            }
            // A packet 100 ahead, at 1316, is not accepted, and the ack stays at 1216.
            Assert.Equal(sequence, Ack(wagon.Exchange(PlayedWagon.Data(sequence + 100, 4000, 900, 400, 400))));
            // Sent without an exchange; the next ack shows that this four-byte packet did not move
            // the expected sequence.
            wagon.Send(new byte[] { 0x11, 0, 0, 27 });
            Assert.Equal(sequence + 27, Ack(wagon.Exchange(PlayedWagon.Data(sequence, 4000, 900, 400, 400, length: 20))));
            // The screen must still show the readings of the eight in-order packets: 80 as 8.0
            // cm/s, and -16 and 16 as -1.6% and 1.6%.
            app.WaitFor("| 8.0 cm/s (", "| 500 cm (", "Grade (120 px) | -1.6% (", "Slope (120 px) | 1.6% (");

            app.Send("long 1");
            app.WaitFor("dialog ?");
            app.Send("ok");
            app.WaitFor(screen => !screen.Contains("dialog"), "the dialog closed");
            // The length-20 packet at 1216 was acked, so the next expected sequence is 1243.
            sequence += 27;
            Assert.True(Resets(wagon.Exchange(PlayedWagon.Data(sequence, 80, 500, -16, 16))));
            // The reply to the packet reporting distance 0 still carries a reset, and the reply
            // after it does not.
            Assert.True(Resets(wagon.Exchange(PlayedWagon.Data(sequence += 27, 80, 0, -16, 16))));
            Assert.False(Resets(wagon.Exchange(PlayedWagon.Data(sequence += 27, 80, 3, -16, 16))));
        }
    }
}
