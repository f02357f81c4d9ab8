/*
 * Tests SensorData directly on a plain Activity. Set_Visible chooses the rows and the saved speed
 * and distance units, and Set_SensorData feeds samples in. Host.Ui.RunPending runs the queued UI
 * work before the values are read.
 */
using Android.App;
using Xunit;
using static MW_App.Item.eValueType;

namespace MW_App.Tests
{
    public class SensorDataTests
    {
        [Fact]
        public void Visible_set_gives_the_rows_in_fixed_order_with_the_saved_units()
        {
            var sensorData = new SensorData(new Activity());

            // The ids arrive out of order, yet the rows come out in a fixed order: 5,3,0,1 gives
            // speed, distance, slope, voltage. The units 2 and 1 go to speed and distance.
            sensorData.Set_Visible(new[] { "5", "3", "0", "1" }, 2, 1);
            Assert.Equal(new[] { SPEED, DISTANCE, SLOPE, VOLTAGE }, Types(sensorData, 4));
            Assert.Equal(2, sensorData.iSpeed.Unit);
            Assert.Equal(1, sensorData.iDistance.Unit);

            // A null set falls back to the four default rows 0 to 3.
            sensorData.Set_Visible(null, 0, 0);
            Assert.Equal(new[] { SPEED, DISTANCE, GRADE, SLOPE }, Types(sensorData, 4));
            Assert.Equal(4, sensorData.ListAdapter.Count);
        }

        [Fact]
        public void Readings_average_the_newest_8_of_16_samples_a_zero_speed_shows_at_once_and_loco_speed_its_magnitude()
        {
            var sensorData = new SensorData(new Activity());
            sensorData.Set_Visible(new[] { "0", "1", "2", "3", "4", "5" }, 0, 0);

            // Eight samples of 800 followed by eight of 80 must average to 80, so only the newest
            // eight count. Loco speed -5 shows as 5, and distance is the last value sent, 15.
            for (int i = 0; i < 16; i++)
            {
                uint sample = i < 8 ? 800u : 80u;
                sensorData.Set_SensorData(sample, (ulong)i, (int)sample, -(int)sample, -5, sample);
            }
            Host.Ui.RunPending();
            Assert.Equal(80, sensorData.iSpeed.Value);
            Assert.Equal(80, sensorData.iGrade.Value);
            Assert.Equal(-80, sensorData.iSlope.Value);
            Assert.Equal(80, sensorData.iVoltage.Value);
            Assert.Equal(5, sensorData.iLokSpeed.Value);
            Assert.Equal(15, sensorData.iDistance.Value);

            // A zero speed must show as 0 at once instead of averaging to (7·80+0)/8 = 70, while
            // grade keeps its average. A loco speed of -128, the lowest signed byte, shows as 128.
            sensorData.Set_SensorData(0, 16, 80, -80, -128, 80);
            Host.Ui.RunPending();
            Assert.Equal(0, sensorData.iSpeed.Value);
            Assert.Equal(80, sensorData.iGrade.Value);
            Assert.Equal(128, sensorData.iLokSpeed.Value);
        }

        static Item.eValueType[] Types(SensorData sensorData, int count)
        {
            var types = new Item.eValueType[count];
            for (byte i = 0; i < count; i++)
            {
                types[i] = sensorData.GetValueType(i);
            }
            return types;
        }
    }
}
