/*
 * Turns comma-separated text such as "1.5,,2" into a float array, here {1.5, 2}, because empty
 * pieces are dropped; any other piece that float.Parse rejects throws.
 */
using System;
using System.Collections.Generic;

namespace LanvoRio.SmallTactics.Data
{
    public class ParseUtil
    {
        private static readonly char[] commaDelimiter = 
            new char[] { ',' };

        public static float[] ParseAsFloats(string inputText)
        {
            string[] splittedTexts = inputText.Split(
                commaDelimiter, StringSplitOptions.RemoveEmptyEntries);

            List<float> floats = new List<float>();
            foreach (string splittedText in splittedTexts)
            {
                floats.Add(float.Parse(splittedText));
            }

            return floats.ToArray();
        }
    }
}
