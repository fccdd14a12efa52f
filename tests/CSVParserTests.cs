/*
 * Checks how CSVParser.parser turns a Shift_JIS file into a table keyed by each row's first field,
 * with one entry per named header column.
 */
using System.IO;
using System.Text;
using Xunit;

namespace king.Tests
{
    public class CSVParserTests
    {
        static string Write(string text)
        {
            string path = Path.GetTempFileName();
            // GetEncoding finds Shift_JIS only because Play's module initializer registers the
            // code-page provider.
            File.WriteAllText(path, text, Encoding.GetEncoding("Shift_JIS"));
            return path;
        }

        [Fact]
        public void ShiftJisTableIsKeyedByTheFirstFieldAndSkipsUnnamedColumns()
        {
            // The blank second header drops the x and y column, leaving 名前 and テキスト, and the space
            // in つよい 剣 is read back as an underscore.
            var table = new CSVParser().parser(Write("名前,,テキスト\n剣,x,つよい 剣\n盾,y,かたい\n"));

            Assert.Equal(new[] { "剣", "盾" }, table.Keys);
            Assert.Equal("つよい_剣", table["剣"]["テキスト"]);
            Assert.Equal(2, table["盾"].Count);
        }

        [Fact]
        public void FieldsPastTheHeaderAreLeftOutAndALaterRowTakesAnEarlierRowsKey()
        {
            // Fields past the two headers are dropped, and the second 剣 row replaces the first
            // while 剣 stays ahead of 盾 in key order.
            var table = new CSVParser().parser(Write("名前,値\n剣,1,\n剣,2\n盾,3,4\n"));

            Assert.Equal(new[] { "剣", "盾" }, table.Keys);
            Assert.Equal("2", table["剣"]["値"]);
            Assert.Equal(2, table["盾"].Count);
        }
    }
}
