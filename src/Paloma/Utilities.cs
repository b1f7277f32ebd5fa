using UnityEngine;
using System;

namespace Paloma
{
    static class Utilities
    {
        // https://stackoverflow.com/questions/943635/get-value-of-a-bit-at-a-certain-position-in-a-byte

        /// <summary>
        /// Gets a number of bits (up to 8) from a byte,
        /// starting from a specific position.
        /// </summary>
        /// <param name="b">The byte</param>
        /// <param name="offset">The zero-based position in the byte to start the retrieval from</param>
        /// <param name="count">The number of bits to extract</param>
        internal static int GetBits(byte b, int offset, int count)
        {
            // Masks the low count bits after shifting. For example, b = 0b01111100, offset 2,
            // count 5 gives 0b11111 = 31. Keep count at 8 or below for the result to stay within a
            // byte.
            return (b >> offset) & ((1 << count) - 1);
        }


        /// <summary>
        /// Reads a 1-5-5-5 pixel: byte one holds alpha in bit 7, red in bits 6-2 and the top 2
        /// green bits in 1-0. Byte two holds the low 3 green bits in 7-5 and blue in 4-0.
        /// </summary>
        internal static Color GetColorFrom2Bytes(byte one, byte two)
        {
            int red = GetBits(one, 2, 5);                       // get bits for red
            // 5-bit channels are shifted into the top of the byte, so the maximum is 31 << 3 =
            // 248, never 255, and Convert.ToByte cannot overflow.
            byte r = Convert.ToByte((red << 3));                // red has 5 bits and need 8: N + "-N-N"

            int temp_green = GetBits(one, 0, 2);                // get first 2 bits
            int temp_green_shifted = temp_green << 6;           // shift left 6 points

            temp_green = GetBits(two, 5, 3);                    // get 3 left bits of second byte
            int temp_green2 = temp_green << 3;                  // shift left 3 points 

            // The green parts are rebuilt as (hi << 6) + (lo << 3), the same 5-bit-to-8-bit
            // placement as red and blue.
            byte g = Convert.ToByte(temp_green_shifted + temp_green2);  // sum 2 parts and save to byte


            int blue_s = GetBits(two, 0, 5);                    // get 5 bits of second byte
            byte b = Convert.ToByte((blue_s << 3));             // blue has 5 bits and need 8: N + "-N-N"

            int alpha_bits = GetBits(one, 7, 1);                // get alpha
            byte a = Convert.ToByte(alpha_bits * 255);          // alpha is 1 bit and need 8: all ones or all zeros

            return new Color32(r, g, b, a);
        }


        /// <summary>
        /// Most significant bit comes first; negative values show a leading '1'. 1 &lt;&lt; 31 is
        /// int.MinValue, which still tests bit 31 correctly.
        /// </summary>
        internal static string GetIntBinaryString(int n)
        {
            char[] b = new char[32];
            int pos = 31;
            int i = 0;

            while (i < 32)
            {
                if ((n & (1 << i)) != 0)
                {
                    b[pos] = '1';
                }
                else
                {
                    b[pos] = '0';
                }
                pos--;
                i++;
            }
            return new string(b);
        }


        /// <summary>
        /// n is widened to int, but only bits 0-15 are read, so sign extension never shows.
        /// </summary>
        internal static string GetInt16BinaryString(short n)
        {
            char[] b = new char[16];
            int pos = 15;
            int i = 0;

            while (i < 16)
            {
                if ((n & (1 << i)) != 0)
                {
                    b[pos] = '1';
                }
                else
                {
                    b[pos] = '0';
                }
                pos--;
                i++;
            }
            return new string(b);
        }
    }
}
