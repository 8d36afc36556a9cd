/*
 * Checks geoid grid reads against GridFile.Height, and reading, writing and angle parsing for the
 * free-format records FF1 and FF2. Several checks run under a comma decimal separator, so none of
 * these may depend on the current culture. The last test covers how a SNR channel clears its
 * level.
 */
using System;
using System.Globalization;
using System.IO;
using Briraria.Orthometric;
using ChannelControl.ViewModel;
using Xunit;

namespace VallaTro.Tests
{
    public class GeoidTests
    {
        /// <summary>
        /// Runs the checks where the decimal separator is a comma.
        /// </summary>
        private static void InCommaCulture(Action checks)
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                checks();
            }
            finally
            {
                // The culture is restored even when a check fails, so other tests do not run under
                // de-DE.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void GridIsReadOnANodeBilinearNearTheEdgeAndBySplineInside(bool swapped)
        {
            // Each case writes its own file, so the two runs never read each other's grid.
            string path = Path.Combine(Path.GetTempPath(), "grid-" + swapped + ".bin");
            GridFile.Write(path, swapped);
            var grid = new DatFile(path);

            // Assert.Equal with precision 3 rounds both values to three decimals before comparing.
            Assert.Equal(GridFile.Height(42, 252), grid.Interg(42, 252), 3);
            Assert.Equal(GridFile.Height(40.25, 250.25), grid.Interg(40.25, 250.25), 3);
            Assert.Equal(GridFile.Height(42.2, 252.3), grid.Interg(42.2, 252.3), 3);
            Assert.Equal(GridFile.Height(41.2, 251.3), grid.Interg(41.2, 251.3), 3);
            Assert.Equal(GridFile.Height(44.2, 252.3), grid.Interg(44.2, 252.3), 3);
            Assert.Equal(GridFile.Height(42.2, 253.7), grid.Interg(42.2, 253.7), 3);
            // At longitude 254.7, both readers throw InvalidProgramException instead of giving a
            // value.
            Assert.Throws<InvalidProgramException>(() => grid.Interg(42.2, 254.7));
            Assert.Throws<InvalidProgramException>(() => grid.IntergIDW(42.2, 254.7));
        }

        [Fact]
        public void DatasetReadsFreeFormatRecordsAndMarksABadOne()
        {
            // FF1 puts the name in 40 columns, then degrees, minutes and seconds: 38 30 36 is 38 +
            // 30/60 + 36/3600 = 38.51.
            Dataset ff1 = Dataset.ReadRecord("STATION ONE".PadRight(40) + "38 30 36 077 15 00", Format.FF1);
            Assert.Equal("STATION ONE", ff1.Text.Trim());
            Assert.Equal(38.51, ff1.Lat, 6);
            Assert.Equal(77.25, ff1.Lon, 6);

            // The sign on the degrees covers the whole angle, even when the degrees are zero: -0
            // 30 gives -0.5.
            Dataset west = Dataset.ReadRecord("WEST".PadRight(40) + "25 30 0 -80 30 0", Format.FF1);
            Assert.Equal(-80.5, west.Lon, 6);
            Assert.Equal(-0.5, Dataset.ReadRecord("GREENWICH".PadRight(40) + "51 28 -0 30", Format.FF1).Lon, 6);

            Dataset ff2 = Dataset.ReadRecord("-14.5     170.25".PadRight(32) + "SAMOA", Format.FF2);
            Assert.Equal("SAMOA", ff2.Text);
            Assert.Equal(-14.5, ff2.Lat, 6);
            Assert.Equal(170.25, ff2.Lon, 6);

            // A record with only one number gives -999 for both coordinates.
            Dataset bad = Dataset.ReadRecord("NO POSITION".PadRight(40) + "45", Format.FF1);
            Assert.Equal(-999, bad.Lat);
            Assert.Equal(-999, bad.Lon);
        }

        [Fact]
        public void FreeFormatFilesAreReadByTheirColumnsAndSouthernPointsWritten() => InCommaCulture(() =>
        {
            string path = Path.GetTempFileName();
            // Leading spaces in the name are kept, and -0 02 gives a latitude just south of the
            // equator, -2/60.
            File.WriteAllLines(path, new[] { "   Miami FL" + new string(' ', 34) + "25 49 11  80 16 47.0", " JARVIS ISLAND" + new string(' ', 27) + "-0 02     160 02" });
            var ff1 = Dataset.Read(path, Format.FF1);
            Assert.Equal("   Miami FL", ff1[0].Text.TrimEnd());
            Assert.Equal(25 + 49 / 60.0 + 11 / 3600.0, ff1[0].Lat, 6);
            Assert.Equal(80 + 16 / 60.0 + 47 / 3600.0, ff1[0].Lon, 6);
            Assert.Equal(-2 / 60.0, ff1[1].Lat, 6);

            File.WriteAllLines(path, new[] { " 42 42 42.4242 104 04 04.44445  DATA PT #4077 ", "30 17 089 01 " });
            var ff2 = Dataset.Read(path, Format.FF2);
            Assert.Equal("DATA PT #4077", ff2[0].Text);
            // Seconds with a decimal point must parse the same while the culture's separator is a
            // comma.
            Assert.Equal(42 + 42 / 60.0 + 42.4242 / 3600, ff2[0].Lat, 6);
            Assert.Equal(104 + 4 / 60.0 + 4.44445 / 3600, ff2[0].Lon, 6);
            Assert.Equal(30 + 17 / 60.0, ff2[1].Lat, 6);
            Assert.Equal(89 + 1 / 60.0, ff2[1].Lon, 6);

            using (var stream = new FileStream(path, FileMode.Create))
                new Dataset { Text = "SOUTH", Lat = -(37 + 21 / 60.0), Lon = 140, PosEast = true }.Write(Format.FF1, stream, 10.356, 0, -999, -999);
            // After the padded name, latitude and longitude are written as degrees, minutes and
            // seconds to five decimals, and the height to three. A negative value carries the
            // minus sign; a positive latitude gets a leading space.
            Assert.Equal("SOUTH".PadRight(40) + "-37 21  0.00000 140  0  0.00000   10.356", File.ReadAllText(path).TrimEnd('\n'));

            using (var stream = new FileStream(path, FileMode.Create))
                new Dataset { Text = "WEST", Lat = 25.5, Lon = -80.5, PosEast = true }.Write(Format.FF1, stream, 10.356, 0, -999, -999);
            Assert.Equal("WEST".PadRight(40) + " 25 30  0.00000 -80 30  0.00000   10.356", File.ReadAllText(path).TrimEnd('\n'));
        });

        [Fact]
        public void AnglesAreParsedAndFormatted() => InCommaCulture(() =>
        {
            // 12.5 degrees is written as three digits of degrees, two of minutes, and seconds to
            // five decimals, run together: 012 30 00.00000.
            Assert.Equal("0123000.00000", Utilities.DD2DMS(12.5));
            Assert.Equal(38 + 12 / 60.0 + 34.5 / 3600, Utilities.DMS2DD("N381234.5"), 9);
            Assert.Equal(107 + 42 / 60.0, Utilities.DMS2DD("W1074200.0"), 9);
            Assert.Equal(38.51, Utilities.Card2Value("38 30 36", 1), 5);
            // With 2, a negative longitude becomes a value from 0 to 360: -77 30 is 360 - 77.5 =
            // 282.5.
            Assert.Equal(282.5, Utilities.Card2Value("-77 30", 2), 5);
            Assert.Equal(-999, Utilities.Card2Value("95", 1));
            Assert.Equal(-999, Utilities.Card2Value("1 2 3 4", 1));
        });

        [Fact]
        public void ChannelLevelIsClearedWhenNoSatelliteIsCounted()
        {
            var channel = new SnrChannelViewModel();
            channel.UpdateChannel("B", "7");
            Assert.Equal("B", channel.ChannelLevel);
            channel.UpdateChannel("A", "0");
            // A satellite count of "0" clears the level to an empty string but keeps the count.
            Assert.Equal("", channel.ChannelLevel);
            Assert.Equal("0", channel.ChannelSats);
        }
    }
}
