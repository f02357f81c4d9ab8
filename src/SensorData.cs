/*
 * Keeps the measurement items shown in a list view and feeds them smoothed sensor readings. Each
 * sample passed to Set_SensorData goes into 16-slot ring buffers and is averaged with the seven
 * samples before it. The results are then posted to the UI thread, which writes them into the
 * visible items and refreshes the adapter. Set_Visible rebuilds the item list from selection
 * codes. The lookup properties find items by value type and return null for hidden ones, so an
 * update works with any mix of visible items.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Widget;

namespace MW_App
{
    public class SensorData
    {
        /// <summary>
        /// Shared with the adapter by reference; Set_Visible refills this same instance instead of
        /// assigning a new list.
        /// </summary>
        List<Item> mItems;
        ItemsAdapter mAdapter;
        /// <summary>
        /// Ring buffers of 16 samples indexed by index &amp; 0xF; only the newest eight of each are
        /// averaged.
        /// </summary>
        readonly uint[] Speed_Buffer = new uint[16];
        readonly ulong[] Distance_Buffer = new ulong[16];
        readonly int[] SlopeX_Buffer = new int[16];
        readonly int[] SlopeY_Buffer = new int[16];
        readonly uint[] RailVoltage_Buffer = new uint[16];
        /// <summary>
        /// Static, so it is shared by every instance; as a byte it wraps from 255 to 0, and because
        /// 256 is a multiple of 16 the masked slot sequence continues without a jump.
        /// </summary>
        static byte index;

        public SensorData(Activity Activity)
        {
            mItems = new List<Item>
            {
                new Item(Item.eValueType.SPEED, 0),
                new Item(Item.eValueType.DISTANCE, 0),
                new Item(Item.eValueType.GRADE, 0),
                new Item(Item.eValueType.SLOPE, 0)
            };
            mAdapter = new ItemsAdapter(Activity, Resource.Layout.MessurmentItem, ref mItems);
        }

        public ItemsAdapter ListAdapter { get { return mAdapter; } }

        public void Set_SensorData(uint Speed, ulong Distance, int SlopeX, int SlopeY, sbyte LokSpeed, uint RailVoltage)
        {
            Speed_Buffer[index & 0xF] = Speed;
            SlopeX_Buffer[index & 0xF] = SlopeX;
            SlopeY_Buffer[index & 0xF] = SlopeY;
            RailVoltage_Buffer[index & 0xF] = RailVoltage;

            ulong NextSpeed = 0;
            long NextSlopeX = 0, NextSlopeY = 0;
            ulong NextRailVoltage = 0;
            // Sums the newest eight slots backwards, including the sample just stored; index - i
            // may go negative and the mask wraps it, e.g. index 2 and i 5 give -3 & 0xF = 13.
            // Slots start at zero, so a first sample of 80 averages to 10.
            for (byte i = 0; i < 8; i++)
            {
                NextSpeed += Speed_Buffer[(index - i) & 0xF];
                NextSlopeX += SlopeX_Buffer[(index - i) & 0xF];
                NextSlopeY += SlopeY_Buffer[(index - i) & 0xF];
                NextRailVoltage += RailVoltage_Buffer[(index - i) & 0xF];
            }
            // Integer division truncates; for the signed slopes it rounds toward zero, so a sum of
            // -15 gives -1.
            NextSpeed /= 8;
            NextSlopeX /= 8;
            NextSlopeY /= 8;
            NextRailVoltage /= 8;
            // A raw speed of zero overrides the average, so a stop shows at once instead of
            // decaying over eight samples.
            if (Speed == 0)
            {
                NextSpeed = 0;
            }
            index++;

            // Receive calls this on its own thread, so item updates and the adapter notification
            // are posted to the UI thread; the lambda captures the computed locals and looks each
            // item up there, skipping hidden ones.
            Application.SynchronizationContext.Post(_ =>
            {
                if (iSpeed != null) iSpeed.Value = NextSpeed;
                if (iDistance != null) iDistance.Value = Distance;
                // Grade shows the smoothed X slope and Slope the Y slope, while distance is passed
                // through unaveraged.
                if (iGrade != null) iGrade.Value = NextSlopeX;
                if (iSlope != null) iSlope.Value = NextSlopeY;
                // The locomotive speed arrives signed, probably by direction, and only its
                // magnitude is shown; widened first, so -128 gives 128.
                if (iLokSpeed != null) iLokSpeed.Value = Math.Abs((int)LokSpeed);
                if (iVoltage != null) iVoltage.Value = NextRailVoltage;
                mAdapter.NotifyDataSetChanged();
            }, null);
        }

        public void Refresh()
        {
            Application.SynchronizationContext.Post(_ =>
            {
                mAdapter.NotifyDataSetChanged();
            }, null);
        }

        /// <summary>
        /// Sets the format on the items in the list now; items that Set_Visible creates later are
        /// not touched by this call.
        /// </summary>
        public void UnitFormat(byte id)
        {
            for (byte i = 0; i < mItems.Count; i++)
            {
                mItems[i].UnitFormat = id;
            }
        }

        /// <summary>
        /// Each lookup scans the list and returns the first item of its type, or null when that
        /// type is not visible.
        /// </summary>
        public Item iSpeed
        {
            get {
                for (byte i = 0; i < mItems.Count; i++)
                {
                    if (mItems[i].ValueType == Item.eValueType.SPEED) return mItems[i];
                }
                return null;
            }
        }

        public Item iDistance
        {
            get
            {
                for (byte i = 0; i < mItems.Count; i++)
                {
                    if (mItems[i].ValueType == Item.eValueType.DISTANCE) return mItems[i];
                }
                return null;
            }
        }

        public Item iGrade
        {
            get
            {
                for (byte i = 0; i < mItems.Count; i++)
                {
                    if (mItems[i].ValueType == Item.eValueType.GRADE) return mItems[i];
                }
                return null;
            }
        }

        public Item iSlope
        {
            get
            {
                for (byte i = 0; i < mItems.Count; i++)
                {
                    if (mItems[i].ValueType == Item.eValueType.SLOPE) return mItems[i];
                }
                return null;
            }
        }

        public Item iLokSpeed
        {
            get
            {
                for (byte i = 0; i < mItems.Count; i++)
                {
                    if (mItems[i].ValueType == Item.eValueType.LOK_SPEED) return mItems[i];
                }
                return null;
            }
        }

        public Item iVoltage
        {
            get
            {
                for (byte i = 0; i < mItems.Count; i++)
                {
                    if (mItems[i].ValueType == Item.eValueType.VOLTAGE) return mItems[i];
                }
                return null;
            }
        }

        /// <summary>
        /// Rebuilds the list in a fixed order whatever the order of the codes. Codes "0" to "5"
        /// select speed, distance, grade, slope, locomotive speed and voltage. Duplicate and
        /// unknown codes have no effect, an empty sequence leaves the list empty, and null restores
        /// the default four. Each element must be a string or the foreach cast throws.
        /// </summary>
        public void Set_Visible(System.Collections.IEnumerable Visible, int LastSpeedUnit, int LastDistanceUnit)
        {
            Boolean isSpeed = false, isDistance = false, isGrade = false, isSlope = false, isLok_Speed = false, isVoltage = false;

            mItems.Clear();
            if (Visible != null)
            {
                foreach (string item in Visible)
                {
                    if (item == "0") isSpeed = true;
                    if (item == "1") isDistance = true;
                    if (item == "2") isGrade = true;
                    if (item == "3") isSlope = true;
                    if (item == "4") isLok_Speed = true;
                    if (item == "5") isVoltage = true;
                }
            }
            else
            {
                isSpeed = isDistance = isGrade = isSlope = true;
            }

            // Only speed and distance keep a remembered unit, and the int arguments are truncated
            // to byte.
            if (isSpeed) mItems.Add(new Item(Item.eValueType.SPEED, (byte)LastSpeedUnit));
            if (isDistance) mItems.Add(new Item(Item.eValueType.DISTANCE, (byte)LastDistanceUnit));
            if (isGrade) mItems.Add(new Item(Item.eValueType.GRADE, 0));
            if (isSlope) mItems.Add(new Item(Item.eValueType.SLOPE, 0));
            if (isLok_Speed) mItems.Add(new Item(Item.eValueType.LOK_SPEED, 0));
            if (isVoltage) mItems.Add(new Item(Item.eValueType.VOLTAGE, 0));
            mAdapter.NotifyDataSetChanged();
        }

        /// <summary>
        /// Here index is a position in the visible list and hides the static ring-buffer field; a
        /// position past the end throws ArgumentOutOfRangeException.
        /// </summary>
        public void ChangeUnit(byte index)
        {
            mItems[index].ChangeUnit();
            mAdapter.NotifyDataSetChanged();
        }

        public Item.eValueType GetValueType(byte index)
        {
            return mItems[index].ValueType;
        }

        /// <summary>
        /// The unit of the speed item wherever it stands in the list; only while speed is visible.
        /// </summary>
        public byte SpeedUnit
        {
            get { return iSpeed.Unit; }
        }

        /// <summary>
        /// The unit of the distance item, the same way as SpeedUnit.
        /// </summary>
        public byte DistanceUnit
        {
            get { return iDistance.Unit; }
        }
    }

}
