using System;

namespace EldeLio.Utils
{
    public static class NumUtils
    {

        /// <summary>
        /// Copies `length` elements from `index`. Array.Copy throws if index + length exceeds
        /// data.Length.
        /// </summary>
        public static T[] SubArray<T>(this T[] data, int index, int length)
        {
            T[] result = new T[length];
            Array.Copy(data, index, result, 0, length);
            return result;
        }

        public static double RoundDouble(double value, int precision)
        {
            // Precision is clamped to 0..8 decimal places.
            if (precision < 0)
            {
                precision = 0;
            }
            if (precision > 8)
            {
                precision = 8;
            }
            double roundingConstant1 = 1;
            double roundingConstant2 = 0.5;
            for (int n = 0; n < precision; n++)
            {
                roundingConstant1 *= 10.0;
                roundingConstant2 /= 10.0;
            }

            // Adds half a unit of the last kept digit and floors. With precision 2, 1.234 becomes
            // (1.234 + 0.005) * 100 = 123.9, then 123, then 1.23; -1.234 gives -122.9, -123, -1.23.
            double result = Math.Floor((value + roundingConstant2) * roundingConstant1) / roundingConstant1;
            return result;
        }

        /// <summary>
        /// calcula el porcentaje expresado como numero coprendido entre min y max. Rangos de [0:100]
        /// </summary>
        /// <param name="value"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        public static int CalcPercentage(int value, int min, int max)
        {
            return CalcPercentage((float)value, (float)min, (float)max);
        }

        /// <summary>
        /// calcula el porcentaje expresado como numero coprendido entre min y max. Rangos de [0:100]
        /// </summary>
        /// <param name="value"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        public static int CalcPercentage(float value, float min, float max)
        {
            // Value is clamped to [min, max] before scaling, so the result stays 0..100. Example:
            // value 75, min 50, max 150 gives 25. The fraction is truncated, not rounded.
            float boundValue = value;
            if (boundValue < min)
            {
                boundValue = min;
            }
            else if (boundValue > max)
            {
                boundValue = max;
            }
            float percentValue = (100 * (boundValue - min)) / (max - min);
            // Second clamp keeps the result within 0..100 when min > max, and gives 0 when min
            // equals max.
            if (percentValue < 0 || float.IsNaN(percentValue))
            {
                percentValue = 0;
            }
            else if (percentValue > 100)
            {
                percentValue = 100;
            }

            return (int)percentValue;
        }

        public static float RoundFloat(float value, int precision)
        {
            return (float)RoundDouble(value, precision);
        }

        /// <summary>
        /// Checks if a bit is set in a int/uint number.
        /// </summary>
        /// <param name="number"></param>
        /// <param name="bit">bit counting from 0</param>
        /// <returns></returns>
        public static bool IsBitSet(uint number, int bit)
        {
            // C# uses only the low 5 bits of an int shift count, so bit 32 behaves like bit 0.
            return (number & (1 << bit)) != 0;
        }

        /// <summary>
        /// Checks if a bit is set in a long/ulong number.
        /// </summary>
        /// <param name="number"></param>
        /// <param name="bit">bit counting from 0</param>
        /// <returns></returns>
        public static bool IsBitSet(ulong number, int bit)
        {
            // A ulong shift uses only the low 6 bits of the count.
            return (number & (1UL << bit)) != 0;
        }
        /// <summary>
        /// Checks if a bit VALUE is set in a int/uint number.
        /// </summary>
        /// <param name="number"></param>
        /// <param name="bitValue">bit value</param>
        /// <returns></returns>
        public static bool IsBitValueSet(uint number, uint bitValue)
        {
            return (number & bitValue) != 0;
        }

        /// <summary>
        /// Checks if a bit VALUE is set in a long/ulong number.
        /// </summary>
        /// <param name="number"></param>
        /// <param name="bitValue">bit value</param>
        /// <returns></returns>
        public static bool IsBitValueSet(ulong number, ulong bitValue)
        {
            return (number & bitValue) != 0;
        }

        public static byte ToggleBitValue(byte number, byte bitValue)
        {
            byte result;
            // If any bit of a multi-bit mask is set, all of the mask's bits are cleared. Only when
            // none are set are they all set.
            if (NumUtils.IsBitValueSet(number, bitValue))
            {
                result = (byte)(number & ~bitValue);
            }
            else
            {
                result = (byte)(number  | bitValue);
            }
            return result;
        }

        public static uint SetBit(uint number, int bit)
        {
            return SetBitValue(number, (uint)(1 << bit));
        }

        public static uint ResetBit(uint number, int bit)
        {
            return ResetBitValue(number, (uint)(1 << bit));
        }


        public static uint SetBitValue(uint number, uint bitValue)
        {
            return number | bitValue;
        }

        public static uint ResetBitValue(uint number, uint bitValue)
        {
            return number & ~bitValue;
        }

        /// <summary>
        /// 
        /// Float number comparison, diff allow imprecisions.
        /// 
        /// If diff is zero (0) then both numbers must be equals.
        /// 
        /// 
        /// </summary>
        /// <param name="f1"></param>
        /// <param name="f2"></param>
        /// <param name="diff"></param>
        /// <returns></returns>
        public static bool FloatsEqual(float f1, float f2, float diff = 0.001f)
        {
            // Inclusive: a difference exactly equal to diff counts as equal. diff 0 means exact
            // equality.
            return Math.Abs(f1 - f2) <= diff;
        }
        public static bool FloatsEqual(double f1, double f2, double diff = 0.001)
        {
            return Math.Abs(f1 - f2) <= diff;
        }

        /// <summary>
        /// 
        /// Check if a FLOAT number is [0] considering a diff that allow imprecsions.
        /// 
        /// </summary>
        /// <param name="value"></param>
        /// <param name="diff"></param>
        /// <returns></returns>
        public static bool IsZero(float f, float diff = 0.001f)
        {
            return FloatsEqual(f, 0.0f, diff);
        }
        /// <summary>
        /// The default is a float literal widened to double, so the tolerance is about
        /// 0.0010000000475.
        /// </summary>
        public static bool IsZero(double f, double diff = 0.001f)
        {
            return FloatsEqual(f, 0.0, diff);
        }

        /// <summary>
        /// value is lesser than reference, considering a diff that allow imprecisions.
        /// 
        /// If diff is zero (0), the numbers must be equals.
        /// </summary>
        /// <param name="n1"></param>
        /// <param name="n2"></param>
        /// <param name="diff"></param>
        /// <returns></returns>
        public static bool IsLesser(double value, double reference, double diff = 0.001f)
        {
            // True only when value is below reference by more than diff. 0.9995 is not lesser than
            // 1.0.
            return !FloatsEqual(value, reference, diff) && (value < reference);
        }

        /// <summary>
        /// value is greater than reference, considering a diff that allow imprecisions.
        /// 
        /// If diff is zero (0), the numbers must be equals.
        /// </summary>
        /// <param name="n1"></param>
        /// <param name="n2"></param>
        /// <param name="diff"></param>
        /// <returns></returns>
        public static bool IsGreater(double value, double reference, double diff = 0.001f)
        {
            return !FloatsEqual(value, reference, diff) && (value > reference);
        }



        /// <summary>
        /// checks for ODD / EVEN numbers
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsOdd(int value)
        {
            // Tested against 0 rather than 1 because -3 % 2 is -1 in C#.
            return value % 2 != 0;
        }
        public static bool IsEven(int value)
        {
            return value % 2 == 0;
        }

        /// <summary>
        /// If the value is out of the range, it returns the limit
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value"></param>
        /// <param name="minValue"></param>
        /// <param name="maxValue"></param>
        /// <returns></returns>
        public static T BoundValue<T>(T value, T minValue, T maxValue) where T : IComparable
        {
            // If minValue is above maxValue, minValue wins for values below it.
            if (minValue.CompareTo(value) > 0) // value is BELOW minimum,  returns minimum
            {
                return minValue;
            }

            if (value.CompareTo(maxValue) > 0) // value is ABOVE maximum, returns maximum
            {
                return maxValue;
            }

            // value is between minimum and maximum
            return value;
        }

        /// <summary>
        /// Linear interpolation through (x1,y1) and (x2,y2). For (0,0), (10,100) and x = 2.5 it
        /// gives 25. x outside the range extrapolates.
        /// </summary>
        public static double GetProportionalValue(double x1, double y1, double x2, double y2, double x)
        {
            double deltaX = x2 - x1;
            double deltaY = y2 - y1;
            // A vertical line (|deltaX| <= 0.001) has no single y, so double.MaxValue is returned
            // as a marker.
            if (NumUtils.IsZero(deltaX))
            {
                return double.MaxValue;
            }
            return ((x - x1) * deltaY / deltaX) + y1;
        }
    }
}
