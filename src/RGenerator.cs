/*
 * Builds short codes from the Unix time in milliseconds, random bytes and the IPv4 bytes received
 * on every interface. Start fixes a 12-hex-digit baseline during type initialization. Code and
 * Code(int) encode a fresh value's distance from it, plus the managed thread id, through
 * GenerateCode, while PharmIdCode encodes the value itself. issuedCodes records each result, and a
 * repeat gets leading zeros until it is new.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Net.NetworkInformation;
using System.Numerics;
using System.Threading;
using System.Threading.Tasks;

namespace PriveRia
{
    internal class RGenerator
    {
        /// <summary>
        /// Static fields initialize in textual order. The interface list and id must already exist
        /// when Start() sets baseline.
        /// </summary>
        public static NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();
        /// <summary>
        /// Start sets id to 1 and the first code call moves it to 2, so id flags whether the
        /// one-time baseline raise has happened.
        /// </summary>
        public static long id = 0;

        /// <summary>
        /// Set during type initialization, before randomBytes and issuedCodes exist; Start uses
        /// neither.
        /// </summary>
        public static string baseline = Start();
        /// <summary>
        /// byte[] keys compare by reference, so only the very array stored counts as present.
        /// </summary>
        public static ConcurrentDictionary<byte[], int?> randomBytes = new ConcurrentDictionary<byte[], int?>();
        /// <summary>
        /// Keys are the codes before PharmIdCode's underscore; nothing in this class removes them,
        /// so the set grows for the life of the process.
        /// </summary>
        public static ConcurrentDictionary<string, int?> issuedCodes = new ConcurrentDictionary<string, int?>();
        
        /// <summary>
        /// Six hex digits of time, then a suffix: three random bytes written unpadded, e.g. 0x0a,
        /// 0x3f, 0x05 as "a3f5", plus the received byte total, padded and cut to six digits, so
        /// adding 1000 gives "00a7dd".
        /// </summary>
        private static string Start()
        {
            id = id + 1;

            long tb = 0;

            foreach (NetworkInterface netInt in interfaces)
            {
                tb += netInt.GetIPv4Statistics().BytesReceived;
            }

            string starterTime = Convert.ToString(DateTimeOffset.Now.ToUnixTimeMilliseconds(), 16);
            // Six hex digits of milliseconds repeat every 16^6 ms, about 4.7 hours.
            string starterTimeDigits = starterTime.Substring(starterTime.Length - 6, 6);
            Random rndbytes = new Random();
            byte[] arrbytes = new byte[3];
            rndbytes.NextBytes(arrbytes);
            string b16;
            string b16_2;
            string b16_3;
            string b16bse;

            b16 = Convert.ToString(arrbytes[0], 16);

            b16_2 = Convert.ToString(arrbytes[1], 16);

            b16_3 = Convert.ToString(arrbytes[2], 16);

            b16bse = b16 + b16_2 + b16_3;
            b16bse = Convert.ToString((long.Parse(b16bse, NumberStyles.HexNumber) + tb), 16).PadLeft(6, '0');
            b16bse = b16bse.Substring(b16bse.Length - 6, 6);

            return starterTimeDigits + b16bse;
        }

        /// <summary>
        /// An array already stored is refilled in place with new random bytes; any other array is
        /// stored and returned untouched. The code methods run this through Task.Run and block on
        /// Result.
        /// </summary>
        private static byte[] TryAddRandomBytes(byte[] arr)
        {
            Random rndbytes = new Random();

            if (randomBytes.ContainsKey(arr))
                rndbytes.NextBytes(arr);
            else
                randomBytes.TryAdd(arr, null);

            return arr;
        }

        /// <summary>
        /// If the suffixes match and one millisecond has passed since the baseline, the distance is
        /// 0x1000000; on managed thread 1 this gives "1000001", which FromId reads as 16777217 and
        /// writes as "E4V2J".
        /// </summary>
        public static string Code()
        {
            long tb = 0;

            foreach (NetworkInterface netInt in interfaces)
            {
                tb += netInt.GetIPv4Statistics().BytesReceived;
            }

            string starterTime = Convert.ToString(DateTimeOffset.Now.ToUnixTimeMilliseconds(), 16);
            starterTime = starterTime.Substring(starterTime.Length - 6, 6);
            Random rndbytes = new Random();
            byte[] arrbytes = new byte[3];
            rndbytes.NextBytes(arrbytes);
            arrbytes = Task.Run(() => TryAddRandomBytes(arrbytes)).Result;
            string b16;
            string b16_2;
            string b16_3;
            string b16bse;

            b16 = Convert.ToString(arrbytes[0], 16);

            b16_2 = Convert.ToString(arrbytes[1], 16);

            b16_3 = Convert.ToString(arrbytes[2], 16);

            b16bse = b16 + b16_2 + b16_3;
            b16bse = Convert.ToString((long.Parse(b16bse, NumberStyles.HexNumber) + tb), 16).PadLeft(6, '0');
            b16bse = b16bse.Substring(b16bse.Length - 6, 6);
            // Only the call that finds id at 1 swaps it to 2, so the baseline rises at most once
            // across the three code methods.
            if (Interlocked.CompareExchange(ref id, 2, 1) == 1)
            {
                if (long.Parse(starterTime + b16bse, NumberStyles.HexNumber) > long.Parse(baseline, NumberStyles.HexNumber))
                    baseline = starterTime + b16bse;
            }
            string result = GenerateCode.FromId(Convert.ToString(Math.Abs(long.Parse(starterTime + b16bse, NumberStyles.HexNumber) - long.Parse(baseline, NumberStyles.HexNumber)) + Thread.CurrentThread.ManagedThreadId, 16));

            // A repeated code gets leading "0"s until it is new, and is stored.
            while (!issuedCodes.TryAdd(result, null))
                result = "0" + result;

            return result;
        }
        /// <summary>
        /// Uses length hex digits each of time and suffix, and FromIdL with that width; a length
        /// above the timestamp's hex digit count makes Substring throw, and above 8 the combined
        /// digits overflow long.Parse.
        /// </summary>
        public static string Code(int length)
        {
            long tb = 0;

            foreach (NetworkInterface netInt in interfaces)
            {
                tb += netInt.GetIPv4Statistics().BytesReceived;
            }

            string starterTime = Convert.ToString(DateTimeOffset.Now.ToUnixTimeMilliseconds(), 16);
            starterTime = starterTime.Substring(starterTime.Length - length, length);
            Random rndbytes = new Random();
            byte[] arrbytes = new byte[3];
            rndbytes.NextBytes(arrbytes);
            arrbytes = Task.Run(() => TryAddRandomBytes(arrbytes)).Result;
            string b16;
            string b16_2;
            string b16_3;
            string b16bse;

            b16 = Convert.ToString(arrbytes[0], 16);

            b16_2 = Convert.ToString(arrbytes[1], 16);

            b16_3 = Convert.ToString(arrbytes[2], 16);

            b16bse = b16 + b16_2 + b16_3;
            b16bse = Convert.ToString((long.Parse(b16bse, NumberStyles.HexNumber) + tb), 16).PadLeft(length, '0');
            b16bse = b16bse.Substring(b16bse.Length - length, length);

            if (Interlocked.CompareExchange(ref id, 2, 1) == 1)
            {
                if (long.Parse(starterTime + b16bse, NumberStyles.HexNumber) > long.Parse(baseline, NumberStyles.HexNumber))
                    baseline = starterTime + b16bse;
            }

            string result = GenerateCode.FromIdL(Convert.ToString(Math.Abs(long.Parse(starterTime + b16bse, NumberStyles.HexNumber) - long.Parse(baseline, NumberStyles.HexNumber)) + Thread.CurrentThread.ManagedThreadId, 16),length);

            while (!issuedCodes.TryAdd(result, null))
                result = "0" + result;

            return result;
        }
        /// <summary>
        /// Builds the value as Code does but leaves the suffix untrimmed and encodes the value
        /// itself, not its distance from the baseline, returning ForPharms' result after an
        /// underscore.
        /// </summary>
        public static string PharmIdCode()
        {
            long tb = 0;

            foreach (NetworkInterface netInt in interfaces)
            {
                tb += netInt.GetIPv4Statistics().BytesReceived;
            }

            string starterTime = Convert.ToString(DateTimeOffset.Now.ToUnixTimeMilliseconds(), 16);
            starterTime = starterTime.Substring(starterTime.Length - 6, 6);
            Random rndbytes = new Random();
            byte[] arrbytes = new byte[3];
            rndbytes.NextBytes(arrbytes);
            arrbytes = Task.Run(() => TryAddRandomBytes(arrbytes)).Result;
            string b16;
            string b16_2;
            string b16_3;
            string b16bse;

            b16 = Convert.ToString(arrbytes[0], 16);

            b16_2 = Convert.ToString(arrbytes[1], 16);

            b16_3 = Convert.ToString(arrbytes[2], 16);

            b16bse = b16 + b16_2 + b16_3;
            b16bse = Convert.ToString((long.Parse(b16bse, NumberStyles.HexNumber) + tb), 16);
            if (Interlocked.CompareExchange(ref id, 2, 1) == 1)
            {
                // A leading "0" keeps a first hex digit of 8 or more from reading as a sign.
                if (BigInteger.Parse("0" + starterTime + b16bse, NumberStyles.HexNumber) > BigInteger.Parse("0" + baseline, NumberStyles.HexNumber))
                    baseline = starterTime + b16bse;
            }

            BigInteger number = BigInteger.Parse("0" + starterTime + b16bse, NumberStyles.HexNumber);
            number = BigInteger.Abs(number);

            number = number + Thread.CurrentThread.ManagedThreadId;

            // number.ToString() writes decimal digits, which ForPharms parses as hex, so "1234"
            // would read as 0x1234 = 4660.
            string result = GenerateCode.ForPharms(number.ToString());

            // The underscore is added after storing, so these keys share one space with Code
            // results.
            while (!issuedCodes.TryAdd(result, null))
                result = "0" + result;

            return "_" + result;
        }

        /// <summary>
        /// Builds the reversed string one character at a time, so "abc" gives "cba"; a null text
        /// throws NullReferenceException.
        /// </summary>
        public static string Reverse(string text)
        {
            char[] chars = text.ToCharArray();
            string textrev = string.Empty;

            for (int i = chars.Length - 1; i > (-1); i--)
                textrev += chars[i];

            return textrev;
        }
    }
}
