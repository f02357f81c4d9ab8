/*
 * Checks how Item turns a raw value into text for each reading type, unit format and unit, and how
 * ChangeUnit steps through the units. The theory rows set the format and value on a new Item and
 * compare ValueString. Speed values are in tenths of cm/s: 1234 gives "123.4 cm/s" in unit 0 and
 * "1.23 m/s" in unit 1. Format 0 offers three units and format 1 offers four. Formats 2 and 3 only
 * show "---".
 */
using System.Globalization;
using Xunit;
using static MW_App.Item.eValueType;

namespace MW_App.Tests
{
    public class ItemTests
    {
        [Theory]
        [InlineData(SPEED, 0, 0, 1234, "123.4 cm/s")]
        [InlineData(SPEED, 0, 1, 1234, "1.23 m/s")]
        [InlineData(SPEED, 0, 2, 1000, "313.2 km/h (H0)")]
        [InlineData(SPEED, 0, 7, 1234, "123.4 cm/s")]
        [InlineData(SPEED, 1, 0, 1000, "39.3 ips")]
        [InlineData(SPEED, 1, 1, 1000, "3.28 fps")]
        [InlineData(SPEED, 1, 2, 1000, "194.5 mph (H0)")]
        [InlineData(SPEED, 1, 3, 1000, "1.00 m/s")]
        [InlineData(SPEED, 1, 9, 1000, "39.3 ips")]
        [InlineData(SPEED, 2, 0, 1000, "---")]
        [InlineData(DISTANCE, 0, 0, 10000, "10000 cm")]
        [InlineData(DISTANCE, 0, 1, 10000, "100.00 m")]
        [InlineData(DISTANCE, 0, 2, 10000, "8.70 km (H0)")]
        [InlineData(DISTANCE, 0, 5, 10000, "10000 cm")]
        [InlineData(DISTANCE, 1, 0, 10000, "3930.0 in")]
        [InlineData(DISTANCE, 1, 1, 10000, "328.00 ft")]
        [InlineData(DISTANCE, 1, 2, 10000, "5.40 mil (H0)")]
        [InlineData(DISTANCE, 1, 3, 10000, "10000 cm")]
        [InlineData(DISTANCE, 1, 4, 10000, "3930.0 in")]
        [InlineData(DISTANCE, 3, 0, 10000, "---")]
        [InlineData(SLOPE, 1, 2, 25, "2.5%")]
        [InlineData(GRADE, 0, 0, -12, "-1.2%")]
        [InlineData(LOK_SPEED, 0, 0, 40, "40")]
        [InlineData(VOLTAGE, 0, 0, 160, "16.0V")]
        public void Value_string_follows_type_format_and_unit(Item.eValueType type, byte format, byte unit, double value, string expected)
        {
            // The expected strings use a period as the decimal separator, so the test pins the
            // culture to get the same text on any machine.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            var item = new Item(type, unit) { UnitFormat = format, Value = value };

            Assert.Equal(expected, item.ValueString);
            // With format 0 or 1, a unit above 3 must reset to 0. The matching rows expect the
            // unit-0 text: format 1 with unit 9 gives "39.3 ips", the same as unit 0.
            if (format < 2 && unit > 3) Assert.Equal(0, item.Unit);
        }

        [Fact]
        public void Speed_and_distance_units_cycle_in_both_formats_and_other_rows_keep_theirs()
        {
            // In metric (format 0) the units cycle 0→1→2→0. In non-metric (format 1) they cycle
            // 0→1→2→3→0. Grade has only one unit, so a change keeps it at 0.
            foreach (Item.eValueType type in new[] { SPEED, DISTANCE })
            {
                var metric = new Item(type, 0);
                var nonMetric = new Item(type, 0) { UnitFormat = 1 };
                foreach (byte unit in new byte[] { 1, 2, 0 })
                {
                    metric.ChangeUnit();
                    Assert.Equal(unit, metric.Unit);
                }
                foreach (byte unit in new byte[] { 1, 2, 3, 0 })
                {
                    nonMetric.ChangeUnit();
                    Assert.Equal(unit, nonMetric.Unit);
                }
            }
            var grade = new Item(GRADE, 0);
            grade.ChangeUnit();
            Assert.Equal(0, grade.Unit);
        }
    }
}
