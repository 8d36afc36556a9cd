/*
 * Extension methods that reverse the byte order of doubles, floats and ints by reversing the bytes
 * BitConverter gives, which converts between little-endian and big-endian values. SwapInt32 does
 * this for ints with masks, swapping the bytes inside each half and then the halves: 0x11223344
 * becomes 0x22114433 and then 0x44332211.
 */
using System;
using System.Linq;
using System.Text;

namespace Briraria.Orthometric
{
    public static class EdianFlip
    {
        public static double FlipBytes(this double d)
        {
            return BitConverter.ToDouble(BitConverter.GetBytes(d).Reverse().ToArray(), 0);
        }

        public static float FlipBytes(this float f)
        {
            return BitConverter.ToSingle(BitConverter.GetBytes(f).Reverse().ToArray(), 0);
        }

        public static int FlipBytes(this int i)
        {
            return BitConverter.ToInt32(BitConverter.GetBytes(i).Reverse().ToArray(), 0);
        }

        public static int SwapInt32(this int nVal)
        {
            nVal = (int)((nVal << 8) & 0xFF00FF00) | ((nVal >> 8) & 0xFF00FF);
            return (nVal << 16) | ((nVal >> 16) & 0xFFFF);
        }
    }
}
