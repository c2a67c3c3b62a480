/*
 * Static helpers for a byte-level settings format: setting and reading single bits, rendering
 * numbers as zero-padded binary text, and unpacking date-time values from byte arrays at a given
 * offset. They also check blocks for all-0xFF or all-zero content, compare packed decimal times,
 * and copy sequences into observable collections. The date readers add an offset to fixed field
 * positions, so a caller passes the start of a record and each field is found inside it. toUint
 * and fromUint turn date-times into whole-second counts from a fixed origin and back. No state
 * changes between calls, so the methods can be called in any order.
 */
using System;
using System.Text;
using Xamarin.Forms;
using Xamarin.Essentials;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using InTheHand.Net.Sockets;

namespace Termostat.Common
{
    public static class BConverter
    {
        /// <summary>
        /// Byte offsets of fields inside the first settings block; getcurentDtime adds each one to
        /// its offset argument, and the time fields sit 4 bytes apart.
        /// </summary>
        public const ushort settingsFirstPartWorkMode = 0;
        public const ushort settingsFirstPartCurenttimeMin = 12;
        public const ushort settingsFirstPartCurenttimeHours = 16;
        public const ushort settingsFirstPartCurenttimeDays = 20;
        public const ushort settingsFirstPartCurenttimeMonths = 24;
        public const ushort settingsFirstPartCurenttimeYears = 28;


        public const float _convertPpartam = 0.0980665F;   
        public const float _convertQpartam = 0.238846F;   
        /// <summary>
        /// Clears bit pos and then writes bit into it, leaving the other bits unchanged. Example:
        /// val 0b1011, pos 1, bit false gives 0b1001.
        /// </summary>
        public static uint SetBit(uint val, int pos, bool bit)
        {
            uint ubit = Convert.ToUInt32(bit);
            ubit = ubit << pos;

            uint mask = UInt32.MaxValue ^ (Convert.ToUInt32(1) << pos);
            return (val & mask) | ubit;

        }
        /// <summary>
        /// Works like the other SetBit, then ANDs with borderMask so any bit outside the mask is
        /// cleared. Example: val 0xFF0, pos 0, bit true, mask 0xFF gives 0xF1.
        /// </summary>
        public static uint SetBit(uint val, int pos, bool bit, uint borderMask)
        {
            uint ubit = Convert.ToUInt32(bit);
            ubit = ubit << pos;

            uint mask = UInt32.MaxValue ^ (Convert.ToUInt32(1) << pos);
            return ((val & mask) | ubit) & borderMask;

        }
        /// <summary>
        /// True when bit pos of val is 1.
        /// </summary>
        public static bool GetBit(uint val, int pos)
        {
            return 0 < (val & (1 << pos));
        }

        /// <summary>
        /// Renders input in base 2, left-padded with zeros to the smallest of 8, 12, 14 or 32
        /// digits that fits. Example: 5 becomes 00000101, and 300, which has 9 binary digits,
        /// becomes 000100101100.
        /// </summary>
        public static string ConvertToPaddedBinary(uint input)
        {
            int srcLength = 8;
            // For a uint both formatted strings have the same length, so treeLength is 0: the
            // prefix is empty and the padded string is returned whole.
            int treeLength = (input).ToString("d8").Length - (Math.Abs(input)).ToString("d8").Length;
            string binary = Convert.ToString(input, 2);
            string binary32 = "00000000000000000000000000000000";
            string binary14 = "00000000000000";
            string binary12 = "000000000000";
            string binary8 = "00000000";

            string binaryend = binary8;
            // Width tiers: up to 8 digits stays at 8, 9 to 12 digits gives 12, 13 to 14 gives 14,
            // and anything longer gives 32.
            if (binary.Length > srcLength)
            {
                if (binary.Length > 12)
                {
                    if (binary.Length > 14)
                    {
                        srcLength = 32;
                        binaryend = binary32.Substring(0, srcLength - binary.Length) + binary;
                    }
                    else
                    {
                        srcLength = 14;
                        binaryend = binary14.Substring(0, srcLength - binary.Length) + binary;
                    }

                }
                else
                {
                    srcLength = 12;
                    binaryend = binary12.Substring(0, srcLength - binary.Length) + binary;
                }


            }
            else
            {
                binaryend = binary8.Substring(0, srcLength - binary.Length) + binary;

            }
            return ("1").Substring(0, treeLength) + (binaryend.Substring(treeLength, srcLength - treeLength));


        }

        /// <summary>
        /// Works like the one-argument form, but the base width is len: values that fit are padded
        /// to len, and longer ones fall into the 12, 14 or 32 tiers. Example: input 5 with len 4
        /// gives 0101, and input 100 (7 digits) with len 4 gives 000001100100.
        /// </summary>
        public static string ConvertToPaddedBinary(uint input, uint len)
        {
            int srcLength = (int)len;
            int treeLength = (input).ToString("d8").Length - (Math.Abs(input)).ToString("d8").Length;
            string binary = Convert.ToString(input, 2);
            string binary32 = "00000000000000000000000000000000";
            string binary14 = "00000000000000";
            string binary12 = "000000000000";
            string binary8 = "";

            // Builds the len-digit zero string used for padding when the value fits.
            for (int f = 0; f < len; f++)
                binary8 += "0";
            string binaryend = binary8;

            if (binary.Length > len)
            {
                if (binary.Length > 12)
                {
                    if (binary.Length > 14)
                    {
                        srcLength = 32;
                        binaryend = binary32.Substring(0, srcLength - binary.Length) + binary;
                    }
                    else
                    {
                        srcLength = 14;
                        binaryend = binary14.Substring(0, srcLength - binary.Length) + binary;
                    }
                }
                else
                {
                    srcLength = 12;
                    binaryend = binary12.Substring(0, srcLength - binary.Length) + binary;
                }
            }
            else
            {
                binaryend = binary8.Substring(0, srcLength - binary.Length) + binary;
            }
            return ("1").Substring(0, treeLength) + (binaryend.Substring(treeLength, srcLength - treeLength));
        }
        /// <summary>
        /// Returns the lowest len bits as text, most significant first. BitArray numbers bits from
        /// the least significant bit of the first byte, so on a little-endian platform index f is
        /// bit f. Example: value 6 with len 4 gives 0110. A len above 32 runs past the 32 collected
        /// bits and throws.
        /// </summary>
        public static string GetbitList(uint value, int len)
        {
            System.Collections.BitArray a = new System.Collections.BitArray(BitConverter.GetBytes(value));
            bool[] bits = new bool[a.Count];
            a.CopyTo(bits, 0);
            var arrb = bits.Select(bit => (byte)(bit ? 1 : 0)).ToArray();
            string arrayS = "";
            for (int f = len - 1; f >= 0; f--)
            { arrayS += arrb[f].ToString(); }
            return arrayS;
        }
        /// <summary>
        /// Fills bits with all 32 bits of value; on a little-endian platform index f holds bit f.
        /// </summary>
        public static void Getbits(uint value, out bool[] bits)
        {
            System.Collections.BitArray a = new System.Collections.BitArray(BitConverter.GetBytes(value));
            bits = new bool[a.Count];
            a.CopyTo(bits, 0);
        }

        /// <summary>
        /// Returns the low bitcount bits as booleans, with index f holding bit f. Example: 5 with
        /// bitcount 4 gives true, false, true, false.
        /// </summary>
        public static bool[] ByteToBoolArray(uint byteelement, int bitcount)
        {
            bool[] barr = new bool[bitcount];
            for (int f = 0; f < bitcount; f++)
            {
                if (((byteelement >> f) & 1) == 1)
                {
                    barr[f] = true;
                }
                else
                {
                    barr[f] = false;
                }
            };
            return barr;
        }

        /// <summary>
        /// True only when the array has at least 8 bytes and the first 8 are all 0xFF. Bytes after
        /// the eighth are ignored, and null or shorter arrays give false.
        /// </summary>
        public static bool hasFF(byte[] hdate)
        {
            int count = 0;
            if (hdate == null) return false;
            else if (hdate.Length < 8) return false;
            else
            {

                for (int f = 0; f < 8; f++)
                {
                    if (hdate[f] == 0xff)
                    { count++; }
                }
                if (count == 8)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Unlike hasFF, this checks every byte of an array of any length. An empty array has no
        /// byte other than 0xFF and returns true; null returns false.
        /// </summary>
        public static bool HasFF(byte[] hdate)
        {
            int count = 0;
            if (hdate == null) return false;
            else
            {
                for (int f = 0; f < hdate.Count(); f++)
                {
                    if (hdate[f] == 0xff)
                    { count++; }
                }
                if (count == hdate.Count())
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Same rule as hasFF but for 0x00: at least 8 bytes, with the first 8 all zero.
        /// </summary>
        public static bool hasZero(byte[] hdate)
        {
            int count = 0;
            if (hdate == null) return false;
            else if (hdate.Length < 8) return false;
            else
            {

                for (int f = 0; f < 8; f++)
                {
                    if (hdate[f] == 0x00)
                    { count++; }
                }
                if (count == 8)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Reads 16-bit values from the low two bytes of each 4-byte slot at the settings offsets.
        /// The year is stored minus 1900, the month is zero-based and gets 1 added, and the seconds
        /// come from offset + 8; for example, a stored month of 0 gives January. The array needs
        /// offset + 30 bytes. Any failure, such as a field outside DateTime's range, is rethrown as
        /// a plain Exception carrying only the original message.
        /// </summary>
        public static DateTime getcurentDtime(byte[] _bytearray, int offset)
        {
            DateTime errordate = new DateTime(3000, 1, 1, 1, 00, 00);
            try
            {
                return new DateTime(BitConverter.ToUInt16(_bytearray, offset + settingsFirstPartCurenttimeYears) + 1900,
                BitConverter.ToUInt16(_bytearray, offset + settingsFirstPartCurenttimeMonths) + 1,
                                     BitConverter.ToUInt16(_bytearray, offset + settingsFirstPartCurenttimeDays),
                                                             BitConverter.ToUInt16(_bytearray, offset + settingsFirstPartCurenttimeHours),
                                                                                      BitConverter.ToUInt16(_bytearray, offset + settingsFirstPartCurenttimeMin),
                                                                                                              BitConverter.ToUInt16(_bytearray, offset + 8));
            }
            catch (Exception e)
            {
                String err = e.Message;
                throw new Exception(err);

            }

        }
        /// <summary>
        /// Reads six 32-bit fields at 4-byte steps, from seconds at offset + 0 up to year at offset
        /// + 20, a 24-byte record, and uses them unadjusted. Failures are rethrown as a plain
        /// Exception with the original message.
        /// </summary>
        public static DateTime getcurentDtime32(byte[] _bytearray, int offset)
        {
            DateTime errordate = new DateTime(3000, 1, 1, 1, 00, 00);
            try
            {
                return new DateTime((int)BitConverter.ToUInt32(_bytearray, offset + 20),
                (int)BitConverter.ToUInt32(_bytearray, offset + 16),
                                     (int)BitConverter.ToUInt32(_bytearray, offset + 12),
                                                             (int)BitConverter.ToUInt32(_bytearray, offset + 8),
                                                                                      (int)BitConverter.ToUInt32(_bytearray, offset + 4),
                                                                                                              (int)BitConverter.ToUInt32(_bytearray, offset + 0));
            }
            catch (Exception e)
            {
                String err = e.Message;
                throw new Exception(err);

            }

        }

        /// <summary>
        /// Reads a packed 8-byte record: a 16-bit year at offset, one byte each for month, day,
        /// hour and minute at offsets 2 to 5, and a 16-bit seconds value at offset 6. Values
        /// outside DateTime's ranges, such as month 0, end in an exception rethrown with the
        /// original message.
        /// </summary>
        public static DateTime getDtime(byte[] _bytearray, int offset)
        {
            DateTime errordate = new DateTime(3000, 1, 1, 1, 00, 00);
            try
            {
                return new DateTime(BitConverter.ToUInt16(_bytearray, offset + 0),
                _bytearray[offset + 2],
                                     _bytearray[offset + 3],
                                                             _bytearray[offset + 4],
                                                                                      _bytearray[offset + 5],
                                                                                                              BitConverter.ToUInt16(_bytearray, offset + 6));
            }
            catch (Exception e)
            {
                String err = e.Message;
                throw new Exception(err);

            }

        }

        /// <summary>
        /// Compares two numbers read as decimal HHMMSS. It returns 1 when num's group is larger and
        /// -1 when it is smaller; digits above the sixth are ignored. Groups are checked from
        /// seconds upward, and the first group that differs decides.
        /// </summary>
        public static int isEquals(uint Udate, uint num)
        {
            uint Uyear = Udate;
            uint prevyear = num;
            int ruslt = 0;


            //выделяем секунды
            uint sec = (Uyear - ((Uyear / 100) * 100));
            uint prevsec = (prevyear - ((prevyear / 100) * 100));
            if (prevsec > sec)
            {
                ruslt = 1;
                return ruslt;
            }
            else if (prevsec < sec)
            {
                ruslt = -1;
                return ruslt;
            }

            //выделяем минуты
            uint Uminute = (Uyear / 100);
            uint prevminute = (prevyear / 100);
            uint minute = (Uminute - ((Uminute / 100) * 100));
            uint prevminute2 = (prevminute - ((prevminute / 100) * 100));
            if (prevminute2 > minute)
            {
                ruslt = 1;
                return ruslt;
            }
            else if (prevminute2 < minute)
            {
                ruslt = -1;
                return ruslt;
            }


            //выделяем часы
            uint Uhour = (Uminute / 100);
            uint prevhour = (prevminute / 100);
            uint hour = (Uhour - ((Uhour / 100) * 100));
            uint prevhour2 = (prevhour - ((prevhour / 100) * 100));
            if (prevhour2 > hour)
            {
                ruslt = 1;
                return ruslt;
            }
            else if (prevhour2 < hour)
            {
                ruslt = -1;
                return ruslt;
            }

            return ruslt;
        }
        /// <summary>
        /// Copies the items in enumeration order into a new collection, so later changes to the
        /// source are not seen.
        /// </summary>
        public static ObservableCollection<T> ToObservableCollection<T>(IEnumerable<T> enumerable)
        {
            var col = new ObservableCollection<T>();

            foreach (var cur in enumerable)
            {
                col.Add(cur);
            }

            return col;
        }

        /// <summary>
        /// Wraps the given collection without copying, so the read-only view shows every later
        /// change to it. An ObservableCollection argument binds to this overload rather than the
        /// IEnumerable one.
        /// </summary>
        public static ReadOnlyObservableCollection<T> ToRObservableCollection<T>(ObservableCollection<T> enumerable)
        {
            return new ReadOnlyObservableCollection<T>(enumerable);
        }
        public static ReadOnlyObservableCollection<T> ToRObservableCollection<T>(IEnumerable<T> enumerable)
        {
            // Copies first, so the result is detached from the source. A null source makes
            // hToObservableCollection return null, which the ReadOnlyObservableCollection
            // constructor rejects with an exception.
            return new ReadOnlyObservableCollection<T>(hToObservableCollection(enumerable));
        }

        /// <summary>
        /// Arrays bind to this overload; the items are copied into a new collection and copied
        /// again before wrapping, so the result is detached from the array.
        /// </summary>
        public static ReadOnlyObservableCollection<T> ToRObservableCollection<T>(T[] enumerable)
        {
            var s = new ObservableCollection<T>();

            foreach (var cur in enumerable)
            {
                s.Add(cur);
            }
            return new ReadOnlyObservableCollection<T>(hToObservableCollection(s));
        }
        /// <summary>
        /// Extension form of the copy; it returns null for a null source instead of throwing.
        /// </summary>
        public static ObservableCollection<T> hToObservableCollection<T>(this IEnumerable<T> enumerable)
        {
            if (enumerable == null) return null;
            var col = new ObservableCollection<T>();

            foreach (var cur in enumerable)
            {
                col.Add(cur);
            }

            return col;
        }

        private static System.Globalization.CultureInfo _provider = new System.Globalization.CultureInfo("ru-RU", false);

        /// <summary>
        /// Returns a new stack with the same elements in the same order, sharing the element
        /// references. CopyTo writes the top element first and the Stack constructor pushes in
        /// sequence, so the array is reversed to keep the top on top. Example: a stack with 3 on
        /// top, then 2 and 1, copies to 3,2,1, reverses to 1,2,3, and pushing gives 3 on top again.
        /// </summary>
        public static Stack<T> Clone<T>(this Stack<T> original)
        {
            T[] array = new T[original.Count];
            original.CopyTo(array, 0);
            System.Array.Reverse(array);
            return new Stack<T>(array);
        }

        /// <summary>
        /// Counts whole seconds since a fixed origin, rounded down, and fromUint adds them back.
        /// Example: one and a half seconds after the origin gives 1.
        /// </summary>
        public static uint toUint(this DateTime original)
        {
            DateTime origin = new DateTime(1917, 11, 25, 17, 31, 44, 000);
            TimeSpan diff = original - origin;
            return (uint)Math.Floor(diff.TotalSeconds);
        }

        /// <summary>
        /// Subtracts the hour, minute, second and millisecond parts to reach midnight of the same
        /// day. Example: 14:25:10.500 becomes 00:00:00.000 of that date.
        /// </summary>
        public static DateTime ClearHMSm(this DateTime original)
        {
            var h = original.Hour;
            var m = original.Minute;
            var s = original.Second;
            var ms = original.Millisecond;
            var r = original.AddHours(-1 * h);
            r = r.AddMinutes(-1 * m);
            r = r.AddSeconds(-1 * s);
            r = r.AddMilliseconds(-1 * ms);
            return original = r;
        }

        /// <summary>
        /// Inverse of toUint: adds original seconds to the same origin. For dates at or after the
        /// origin, fromUint(d.toUint()) gives d with any fraction of a second dropped.
        /// </summary>
        public static DateTime fromUint(uint original)
        {
            DateTime origin = new DateTime(1917, 11, 25, 17, 31, 44, 000);

            return origin.AddSeconds(original);
        }
        /// <summary>
        /// The receiver is overwritten with the origin, so the result depends only on original and
        /// equals fromUint(original).
        /// </summary>
        public static DateTime FromUint(this DateTime Date, uint original)
        {
            Date = new DateTime(1917, 11, 25, 17, 31, 44, 000);

            return Date.AddSeconds(original);
        }

    }
}
