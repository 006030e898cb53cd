/*
 * Checks GenerateCode's rules for shortening an id against fixed inputs: characters are picked by
 * the id's length, read as hex and written in base 33. Most cases are built so the kept characters
 * reduce to hex 64, which is 100, so they all expect "31". The tests share no state.
 */
using System;

using Xunit;

namespace PriveRia.Tests
{
    /// <summary>
    /// The rules that turn a hex id into the short base-33 receipt code.
    /// </summary>
    public class GenerateCodeTests
    {
        [Fact]
        public void FromIdKeepsNullAndShortIds()
        {
            // A null id comes back as null, and a four-character id comes back unchanged.
            Assert.Null(GenerateCode.FromId(null));
            Assert.Equal("12ab", GenerateCode.FromId("12ab"));
        }

        [Fact]
        public void FromIdEncodesSevenCharactersWhole()
        {
            // Hex 64 is 100, and 100 = 3·33 + 1, which gives the digits 3 and 1.
            Assert.Equal("31", GenerateCode.FromId("0000064"));
        }

        /// <summary>
        /// The kept characters join to "0000064", the same value as in the seven-character case.
        /// </summary>
        [Fact]
        public void FromIdJoinsTheHeadWithCharactersNearTheEndForEightToEleven()
        {
            // Nine characters: 0-1 and 3-7, so characters 2 and 8 are dropped.
            Assert.Equal("31", GenerateCode.FromId("00F00064F"));
        }

        [Fact]
        public void FromIdKeepsCharactersZeroToThreeAndNineToElevenForTwelveAndMore()
        {
            // Characters 0-3 give "0000" and 9-11 give "064", which also join to "0000064".
            Assert.Equal("31", GenerateCode.FromId("0000FFFFF064"));
        }

        [Fact]
        public void FromIdThrowsOnNonHexCharacters()
        {
            // A character outside hex makes the parse throw instead of returning a code.
            Assert.Throws<FormatException>(() => GenerateCode.FromId("00000XY"));
        }

        /// <summary>
        /// The head "00064" is again hex 64.
        /// </summary>
        [Fact]
        public void FromIdLTakesOnlyTheHeadWhenItFillsTheWidth()
        {
            // Eleven characters at width 5: the first five already fill the code.
            Assert.Equal("31", GenerateCode.FromIdL("00064FFFFFF", 5));
        }

        [Fact]
        public void ForPharmsKeepsFifteenDigitsWhenSixteenSetTheSignBit()
        {
            // A 16-digit value starting with 8 has its top bit set, so the test expects fifteen
            // digits to be kept.
            Assert.Equal("BDCNDM7D6HAJ", GenerateCode.ForPharms("8000000000000000"));
        }

        [Fact]
        public void Convert32EncodesSmallPlainAndLargeNumbers()
        {
            Assert.Equal("f", GenerateCode.Convert32(15));
            Assert.Equal("31", GenerateCode.Convert32(100));
            Assert.Equal("000011", GenerateCode.Convert32(1291467969 + 34));
        }
    }
}
