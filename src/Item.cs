/*
 * Holds one measured reading as a raw double, together with its kind and a display unit, and turns
 * it into text with a unit suffix. Speed and distance can be shown in three metric or four
 * non-metric units. ChangeUnit steps through those units, and ValueString applies the matching
 * scale; if the stored unit is out of range, ValueString resets it to 0 while formatting. Slope,
 * grade, loco speed and voltage each have one fixed format. Header maps the kind to a string
 * resource id for the row title.
 */
using System;
using Android.Graphics;
using Android.Util;

namespace MW_App
{
    public class Item
    {
        public enum eValueType { SPEED, DISTANCE, SLOPE, GRADE, LOK_SPEED, VOLTAGE };
        public enum eUnitFormat { METRIC, NON_METRIC };

        /// <summary>
        /// Selects which unit table ValueString and ChangeUnit use; it starts as METRIC and changes
        /// only through the UnitFormat property.
        /// </summary>
        private eUnitFormat _UnitFormat = eUnitFormat.METRIC;
        private eValueType _ValueType = eValueType.SPEED;
        /// <summary>
        /// Index into the unit table of the current format: 0 to 2 under METRIC and 0 to 3 under
        /// NON_METRIC. The Unit setter accepts any byte, and ValueString corrects a value past the
        /// table.
        /// </summary>
        private byte _Unit = 0;
        private double _Value = 0.0;

        public Item(eValueType Type, byte Unit)
        {
            _ValueType = Type;
            _Unit = Unit;
            Value = 0.0;
        }

        /// <summary>
        /// Cycles the unit for speed and distance only, wrapping to 0: metric goes 0, 1, 2, 0 and
        /// non-metric goes 0, 1, 2, 3, 0. Example: metric unit 2 becomes 3, which is &gt;= 3, so it
        /// wraps to 0. Other kinds keep their unit, and a format outside the two enum values leaves
        /// it unchanged.
        /// </summary>
        public void ChangeUnit()
        {
            if ((_ValueType == eValueType.SPEED) || (_ValueType == eValueType.DISTANCE))
            {
                if (_UnitFormat == eUnitFormat.METRIC)
                {
                    if (++_Unit >= 3) _Unit = 0;
                }

                if (_UnitFormat == eUnitFormat.NON_METRIC)
                {
                    if (++_Unit >= 4) _Unit = 0;
                }
            }
        }

        public byte Unit
        {
            get
            {
                return _Unit;
            }

            set
            {
                _Unit = value;
            }
        }

        /// <summary>
        /// Exposed as a byte. The setter casts without checking, so any byte other than 0 or 1
        /// makes ValueString return "---" for speed and distance.
        /// </summary>
        public byte UnitFormat
        {
            get
            {
                return (byte)_UnitFormat;
            }

            set
            {
                _UnitFormat = (eUnitFormat)value;
            }
        }



        /// <summary>
        /// This getter has a side effect: an out-of-range unit is reset to 0 while formatting, so a
        /// later read of Unit returns 0.
        /// </summary>
        public string ValueString
        {
            get
            {
                switch (_ValueType)
                {
                    case eValueType.SPEED:
                        {
                            switch (_UnitFormat)
                            {
                                case eUnitFormat.METRIC:
                                {
                                    switch (_Unit)
                                    {
                                        // Example: _Value 1234 gives "123.4 cm/s" at unit 0 and
                                        // "1.23 m/s" at unit 1, so both units read the same raw
                                        // number.
                                        case 0: return (_Value / 10.0).ToString("0.0") + " cm/s";
                                        case 1: return (_Value / 1000.0).ToString("0.00") + " m/s";
                                        case 2: return (_Value * 3132.0 / 10000.0).ToString("0.0") + " km/h (H0)";
                                        // Reached when the unit is 3 or higher under METRIC, for
                                        // instance unit 3 left over after switching from
                                        // NON_METRIC. It shows cm/s and stores 0.
                                        default:
                                            _Unit = 0;
                                            return (_Value / 10.0).ToString("0.0") + " cm/s";
                                    }
                                }

                                case eUnitFormat.NON_METRIC:
                                    {
                                        switch (_Unit)
                                        {
                                            case 0: return (_Value * 393.0 / 10000.0).ToString("0.0") + " ips";
                                            case 1: return (_Value * 328.0 / 100000.0).ToString("0.00") + " fps";
                                            case 2: return (_Value * 3132.0*621.0 / 10000000.0).ToString("0.0") + " mph (H0)";
                                            // The fourth non-metric unit shows the metric m/s
                                            // form, which is why the non-metric cycle has one more
                                            // step than the metric one.
                                            case 3: return (_Value / 1000.0).ToString("0.00") + " m/s";
                                            default:
                                                _Unit = 0;
                                                return (_Value * 393.0 / 10000.0).ToString("0.0") + " ips";
                                        }
                                    }

                                default:
                                    return "---";
                            }
                        }

                    case eValueType.DISTANCE:
                        {
                            switch (_UnitFormat)
                            {
                                case eUnitFormat.METRIC:
                                    {
                                        switch (_Unit)
                                        {
                                            // Example: _Value 250 shows "250 cm" at unit 0 and
                                            // "2.50 m" at unit 1.
                                            case 0: return _Value.ToString("0") + " cm";
                                            case 1: return (_Value / 100.0).ToString("0.00") + " m";
                                            case 2: return (_Value * 87.0 / 100000.0).ToString("0.00") + " km (H0)";
                                             default:
                                                _Unit = 0;
                                                return _Value.ToString("0") + " cm";
                                        }
                                    }

                                case eUnitFormat.NON_METRIC:
                                    {
                                        switch (_Unit)
                                        {
                                            case 0: return (_Value * 393.0 / 1000.0).ToString("0.0") + " in";
                                            case 1: return (_Value * 328.0 / 10000.0).ToString("0.00") + " ft";
                                            case 2: return (_Value * 87.0 * 621.0 / 100000000.0).ToString("0.00") + " mil (H0)";
                                            case 3: return _Value.ToString("0") + " cm";
                                            default:
                                                _Unit = 0;
                                                return (_Value * 393.0 / 1000.0).ToString("0.0") + " in";
                                        }
                                    }

                                default:
                                    return "---";

                            }
                        }

                    // Slope, grade and voltage share the tenths format, so _Value 45 shows "4.5%"
                    // or "4.5V". LOK_SPEED below shows the whole number with no unit.
                    case eValueType.SLOPE:
                        return (_Value / 10.0).ToString("0.0") + "%";

                    case eValueType.GRADE:
                        return (_Value / 10.0).ToString("0.0") + "%";

                    case eValueType.LOK_SPEED:
                        return _Value.ToString("0");

                    case eValueType.VOLTAGE:
                        return (_Value / 10.0).ToString("0.0") + "V";

                    default:
                        return "---";
                }
            }
        }

        /// <summary>
        /// The raw number in the scale ValueString expects; nothing is converted on set or get.
        /// </summary>
        public double Value
        {
            get
            {
                return _Value;
            }

            set
            {
                _Value = value;
            }
        }

        /// <summary>
        /// Resource string id for the row title, which the adapter resolves with GetString. It is 0
        /// only for a kind outside the enum.
        /// </summary>
        public int Header
        {
            get
            {
                switch (_ValueType)
                {
                    case eValueType.SPEED: return Resource.String.Speed;
                    case eValueType.DISTANCE: return Resource.String.Distance;
                    case eValueType.SLOPE: return Resource.String.Slope;
                    case eValueType.GRADE: return Resource.String.Grade;
                    case eValueType.LOK_SPEED: return Resource.String.LokSpeed;
                    case eValueType.VOLTAGE: return Resource.String.Voltage;
                    default: return 0;
                }
            }
        }

        public eValueType ValueType
        {
            get
            {
                return _ValueType;
            }
        }

        public override string ToString()
        {
            return base.ToString();
        }
    }
}
