using System;
using System.Linq;

namespace PriveRia
{
    internal static class ConverterBase
    {
        public static char[] Base = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F', 'H', 'J', 'K', 'L', 'M', 'N', 'P', 'Q', 'R', 'S', 'T', 'U', 'V', 'W', 'X', 'Y', 'Z' };

        public static int GetIndexOfBase(char symb = ' ')
        {
            // 666 comes back for a space, which is the default, or for any symbol not in Base,
            // lowercase letters included.
            int defaultR = 666;

            if (symb != ' ')
            {
                if (Base.Contains(symb))
                {
                    for (int i = 0; i < Base.Length; i++)
                    {
                        if (Base[i] == symb)
                        {
                            defaultR = i;
                            break;
                        }
                    }
                }
            }
            return defaultR;
        }
    }
}
