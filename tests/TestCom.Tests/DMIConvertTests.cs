/*
 * Checks that each hex conversion rejects text that is not hex with a FormatException, an empty
 * string included.
 */
namespace TestCom.Tests
{
    using System;
    using Xunit;

    public class DMIConvertTests
    {
        [Fact]
        public void TextThatIsNotHexThrows()
        {
            // "6G" has an even length, so this throw comes from Byte.Parse and not from the
            // odd-length check.
            Assert.Throws<FormatException>(() => DMI.DMIConvert.HexaStringToAsciiString("6G"));
            Assert.Throws<FormatException>(() => DMI.DMIConvert.HexToDec("G1"));
            Assert.Throws<FormatException>(() => DMI.DMIConvert.HexToDec64(""));
        }
    }
}
