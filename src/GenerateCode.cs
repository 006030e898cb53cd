/*
 * Shortens hex id strings into codes written in the ConverterBase alphabet. FromId, FromIdL and
 * ForPharms choose a window of hex characters by the id's length, parse it as a number and hand it
 * to Convert32, which writes base-33 digits with the highest first. The methods keep no state
 * between calls. Null ids, and ids too short for any branch, are returned as given. Only ForPharms
 * reaches the long overload of Convert32, for ids of twelve or more characters.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace PriveRia
{
    internal static class GenerateCode
    {
        /// <summary>
        /// Every window holds seven hex characters, at most 0xFFFFFFF = 268435455, which is below
        /// 33^6, so the code is at most six symbols; a non-hex character makes int.Parse throw
        /// FormatException.
        /// </summary>
        public static string FromId(string id = "")
        {
            string ret = id;

            if (id == null)
                return ret;

            int count = ret.Length;
            if (count >= 12)
            {
                // Characters 0-3 and 9-11 are kept, so "0123456789ab" gives "01239ab", and
                // characters 4-8 and any past 11 are dropped.
                char[] bse = new char[7];

                for (int i = 0; i < 4; i++)
                {
                    bse[i] = ret.ToCharArray()[i];
                }
                for (int i = 0; i < 3; i++)
                {
                    bse[4 + i] = ret.ToCharArray()[9 + i];
                }

                var bseid = int.Parse(new string(bse), NumberStyles.HexNumber);
                ret = Convert32(bseid);
            }
            else if (count == 7)
            {
                char[] bse = new char[7];

                for (int i = 0; i < 7; i++)
                {
                    bse[i] = ret.ToCharArray()[i];
                }

                var bseid = int.Parse(new string(bse), NumberStyles.HexNumber);
                ret = Convert32(bseid);
            }
            else if (count > 7 && count < 12)
            {
                // For 8 to 11 characters the first ost are kept, then 7 - ost starting at index
                // 2*ost - 1, stopping before the last character; a 9-character id (ost 2) uses
                // indexes 0-1 and 3-7.
                int ost = count - 7;
                char[] arr = new char[7];

                for (int i = 0; i < ost; i++)
                {
                    arr[i] = ret.ToCharArray()[i];

                }
                for (int i = 0; i < 7 - ost; i++)
                {
                    int jp = count - (7 - ost) - 1;
                    arr[ost + i] = ret.ToCharArray()[jp + i];
                }

                var bseid = int.Parse(new string(arr), NumberStyles.HexNumber);
                ret = Convert32(bseid);
            }

            // Ids of fewer than seven characters, the empty string included, reach here unchanged.
            return ret;
        }

        /// <summary>
        /// Same scheme as FromId with a window of lenght characters instead of seven; ids shorter
        /// than both lenght and 12 are returned as given.
        /// </summary>
        public static string FromIdL(string id = "",int lenght = 6)
        {
            string ret = id;

            if (id == null)
                return ret;

            int count = ret.Length;
            if (count >= 12)
            {
                char[] bse = new char[lenght];
                // Long ids take half the width from the start and half from position 9, an odd
                // width taking the extra character from the start. With the default 6 that is
                // characters 0-2 and 9-11.
                int half = lenght/2;
                for (int i = 0; i < lenght - half; i++)
                {
                    bse[i] = ret.ToCharArray()[i];
                }
                // The tail reads up to index 8 + half, so the id needs 9 + half characters; twelve
                // suffice while half is at most 3.
                for (int i = 0; i < half; i++)
                {
                    bse[lenght - half + i] = ret.ToCharArray()[9 + i];
                }

                // An int takes eight hex digits at most: eight beginning with 8-F parse as a
                // negative number, which Convert32 writes in hex, and nine or more throw
                // OverflowException.
                var bseid = int.Parse(new string(bse), NumberStyles.HexNumber);
                ret = Convert32(bseid);
            }
            else if (count == lenght)
            {
                char[] bse = new char[lenght];

                for (int i = 0; i < lenght; i++)
                {
                    bse[i] = ret.ToCharArray()[i];
                }

                var bseid = int.Parse(new string(bse), NumberStyles.HexNumber);
                ret = Convert32(bseid);
            }
            else if (count > lenght && count < 12)
            {
                // Where the head alone fills the width, no tail is taken.
                int ost = Math.Min(count - lenght, lenght);
                // With lenght 6 and a 9-character id, ost is 3 and jp is 5, so indexes 0-2 and 5-7
                // are used.
                char[] arr = new char[lenght];

                for (int i = 0; i < ost; i++)
                {
                    arr[i] = ret.ToCharArray()[i];

                }
                for (int i = 0; i < lenght - ost; i++)
                {
                    int jp = count - (lenght - ost) - 1;
                    arr[ost + i] = ret.ToCharArray()[jp + i];
                }

                var bseid = int.Parse(new string(arr), NumberStyles.HexNumber);
                ret = Convert32(bseid);
            }

            return ret;
        }
        /// <summary>
        /// Windows ids of 7 to 11 characters as FromId does, but parses ids of twelve or more as a
        /// long and encodes them with the long Convert32, so those codes can run past six symbols.
        /// </summary>
        public static string ForPharms(string id = "")
        {
            string ret = id;

            if (id == null)
                return ret;

            int count = ret.Length;
            if (count >= 12)
            {
                var ci = new CultureInfo("en-US");

                    long number;
                    // Parsing is done in the invariant hex style. More than 16 hex digits overflow
                    // a long, and 16 whose first digit is 8 or more read as negative, so the else
                    // branch keeps only the leading digits that fit.
                    bool success = long.TryParse(id, NumberStyles.HexNumber, ci, out number) && number >= 0;

                if (success)
                {
                    number = long.Parse(id, NumberStyles.HexNumber);
                }
                else
                {
                    string Onlynumber;
                    // An id of 12 to 15 characters that fails the parse, such as one with a
                    // non-hex character, makes Substring throw ArgumentOutOfRangeException.
                    Onlynumber = id.Substring(0, 16);
                    number = long.Parse(Onlynumber, NumberStyles.HexNumber);
                    // Fifteen hex digits stay below 2^60, so the second parse is never negative.
                    if (number < 0)
                        number = long.Parse(id.Substring(0, 15), NumberStyles.HexNumber);
                }

                ret = Convert32(number);
            }
            else if (count == 7)
            {
                char[] bse = new char[7];

                for (int i = 0; i < 7; i++)
                {
                    bse[i] = ret.ToCharArray()[i];
                }

                var bseid = int.Parse(new string(bse), NumberStyles.HexNumber);
                ret = Convert32(bseid);
            }
            else if (count > 7 && count < 12)
            {
                int ost = count - 7;
                char[] arr = new char[7];

                for (int i = 0; i < ost; i++)
                {
                    arr[i] = ret.ToCharArray()[i];

                }
                for (int i = 0; i < 7 - ost; i++)
                {
                    int jp = count - (7 - ost) - 1;
                    arr[ost + i] = ret.ToCharArray()[jp + i];
                }

                var bseid = int.Parse(new string(arr), NumberStyles.HexNumber);
                ret = Convert32(bseid);
            }

            return ret;
        }
        /// <summary>
        /// Below 16 the result is one lowercase hex digit, so 10 gives "a", not "A". From 16 to
        /// 33^6 - 1 it is plain base-33: 16 gives "H" and 100 gives "31", since 3*33 + 1 = 100.
        /// </summary>
        public static string Convert32 (int numb = 0)
        {
            string ret = "";

            if ( numb < 16 )
            {
                ret = Convert.ToString(numb,16);
            }
            else
            {
                if ( numb < 1291467969 )
                {
                    int res = numb;
                    int num = numb;
                    List<char> resl = new List<char>();

                    // Each pass takes the lowest base-33 digit; once num fits one symbol (0-32) it
                    // is added last, and the reversal puts it first.
                    while ( num > 32 )
                    {
                        res = num % 33;
                        num = num / 33;
                        resl.Add(ConverterBase.Base[res]);
                    }

                    // last add
                    resl.Add(ConverterBase.Base[num]);

                    resl.Reverse();
                    ret = new string(resl.ToArray());
                }
                else
                {
                    // 1291467969 is 33^6, the first value needing seven symbols. Larger ints are
                    // shifted down by it and written as six symbols with leading zeros, so 33^6 +
                    // 100 gives "000031"; int.MaxValue - 33^6 is below 33^6, so six symbols always
                    // suffice.
                    numb = numb - 1291467969;
                    if ( numb < 33)
                    {
                        ret = "00000" + ConverterBase.Base[numb].ToString();
                    }
                    else
                    {
                        int res = numb;
                        int num = numb;
                        List<char> resl = new List<char>();

                        while (num > 32)
                        {
                            res = num % 33;
                            num = num / 33;
                            resl.Add(ConverterBase.Base[res]);
                        }

                        // last add
                        resl.Add(ConverterBase.Base[num]);

                        // The zeros are appended before the reversal, so they end up leading.
                        if (resl.Count < 6)
                        {
                            int missing = 6 - resl.Count;
                            for (int y = 0; y < missing; y++)
                            {
                                resl.Add('0');
                            }
                        }

                        resl.Reverse();
                        ret = new string(resl.ToArray());
                    }
                }
            }

            return ret;
        }
        /// <summary>
        /// Long overload of the same encoding.
        /// </summary>
        public static string Convert32(long numb = 0)
        {
            string ret = "";

            if (numb < 16)
            {
                ret = Convert.ToString(numb, 16);
            }
            else
            {
                if (numb < 1291467969)
                {
                    long res = numb;
                    long num = numb;
                    List<char> resl = new List<char>();

                    while (num > 32)
                    {
                        res = num % 33;
                        num = num / 33;
                        resl.Add(ConverterBase.Base[res]);
                    }

                    // last add
                    resl.Add(ConverterBase.Base[num]);

                    resl.Reverse();
                    ret = new string(resl.ToArray());
                }
                else
                {
                    // For a long the shifted value has no upper bound: below 33^5 = 39135393 it is
                    // padded to six symbols, and from 33^5 up it already has six or more, so 2 *
                    // 33^6 gives "1000000".
                    numb = numb - 1291467969;
                    if (numb < 33)
                    {
                        ret = "00000" + ConverterBase.Base[numb];
                    }
                    else if (numb < 39135393)
                    {
                        long res = numb;
                        long num = numb;
                        List<char> resl = new List<char>();

                        while (num > 32)
                        {
                            res = num % 33;
                            num = num / 33;
                            resl.Add(ConverterBase.Base[res]);
                        }

                        // last add
                        resl.Add(ConverterBase.Base[num]);

                        if (resl.Count < 6)
                        {
                            int missing = 6 - resl.Count;
                            for (int y = 0; y < missing; y++)
                            {
                                resl.Add('0');
                            }
                        }

                        resl.Reverse();
                        ret = new string(resl.ToArray());
                    }
                    else
                    {
                        long res = numb;
                        long num = numb;
                        List<char> resl = new List<char>();

                        while (num > 32)
                        {
                            res = num % 33;
                            num = num / 33;
                            resl.Add(ConverterBase.Base[res]);
                        }

                        // last add
                        resl.Add(ConverterBase.Base[num]);

                        if (resl.Count < 6)
                        {
                            int missing = 6 - resl.Count;
                            for (int y = 0; y < missing; y++)
                            {
                                resl.Add('0');
                            }
                        }

                        resl.Reverse();
                        ret = new string(resl.ToArray());
                    }
                }
            }

            return ret;
        }
    }
}
