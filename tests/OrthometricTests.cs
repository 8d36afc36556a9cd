/*
 * Checks geoid heights two ways: through the app's OrthometricProvider, with a grid written by
 * GridFile into the model's folder, and through the GeoidMain console program run under mono with
 * its answers piped to standard input. RunConsole writes the three grids the program reads into a
 * fresh folder from NewFolder, feeds it the folder and the test's answers, and returns everything
 * printed. The console tests then compare printed or written lines field by field.
 */
using System;
using System.Diagnostics;
using System.IO;
using Briraria.Orthometric;
using VallaTro.Services;
using Xunit;

namespace VallaTro.Tests
{
    /// <summary>
    /// Geoid heights through the app's OrthometricProvider and through BrirariaOrthometric's console program.
    /// </summary>
    public class OrthometricTests
    {
        /// <summary>
        /// The model's display name, used both to find its folder and to select it in the provider.
        /// </summary>
        private const string Model = "AUSGeoid2020 / AHD71 (GDA2020)";

        [Fact]
        public void ProviderGivesTheHeightOfADownloadedModelAndDeletesIt()
        {
            var provider = Locator.Get<OrthometricProvider>();
            string folder = BRIRARIAFiles.GetFolderPath(Model);
            // Writing the grid file into the model's folder is enough for the model to count as
            // downloaded.
            GridFile.Write(folder + "AUSGeoid2020.bin");

            Assert.True(provider.IsModelDownloaded(Model));
            Assert.True(provider.SetModel(Model));
            // Coordinates are passed as strings. The result must match GridFile's own height at
            // that point to two decimal places, and at 10, 10 it must be exactly zero.
            Assert.Equal(GridFile.Height(42.2, 252.3), provider.GetOrthometricCorrection("42.2", "252.3"), 2);
            Assert.Equal(0f, provider.GetOrthometricCorrection("10", "10"));

            // DeleteModel is asynchronous and is waited on before the checks. Once deleted, the
            // model can no longer be selected.
            provider.DeleteModel(Model).Wait();
            Assert.False(provider.IsModelDownloaded(Model));
            Assert.False(provider.SetModel(Model));
        }

        /// <summary>
        /// Runs the console program under Mono with the GEOID12B grids in a folder of their own,
        /// the variance grid at 0.0004 m² and the distance grid at 12.5 km, and the typed answers.
        /// </summary>
        private static string RunConsole(string folder, string input)
        {
            // The height grid keeps GridFile's default heights, while the other two are constant,
            // so every point reads 0.0004 and 12.5 from them.
            GridFile.Write(Path.Combine(folder, "g2012bu0.bin"));
            GridFile.Write(Path.Combine(folder, "v2012bu0.bin"), height: (lat, lon) => 0.0004);
            GridFile.Write(Path.Combine(folder, "d2012bu0.bin"), height: (lat, lon) => 12.5);
            var start = new ProcessStartInfo("mono", typeof(GeoidMain).Assembly.Location)
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                WorkingDirectory = folder
            };
            using (Process process = Process.Start(start))
            {
                // The first answers are 5 and the folder with a trailing slash, followed by the
                // test's own. Closing the input afterwards means the program reaches end of input
                // instead of waiting.
                process.StandardInput.Write("5\n" + folder + "/\n" + input);
                process.StandardInput.Close();
                // Output is read to the end before WaitForExit, so a full output pipe cannot stall
                // the program; the run is given 30 seconds.
                string output = process.StandardOutput.ReadToEnd();
                Assert.True(process.WaitForExit(30000));
                return output;
            }
        }

        private static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "geoid-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        [Fact]
        public void ConsoleComputesATypedPoint()
        {
            // Answers: 1, a name, latitude 42 12, longitude 107 42, W, then 0.
            string output = RunConsole(NewFolder(), "1\nTYPED POINT\n42 12\n107 42\nW\n0\n");
            Assert.Contains("TYPED POINT", output);
            // 107°42' W is -107.7, printed east as 360 - 107.7 = 252.3, that is 252 18. 0.0200 is
            // the square root of the 0.0004 variance, and 12.500 is the distance grid's value.
            Assert.Contains(" 42 12  0.00000 252 18  0.00000  851.300   0.0200   12.500", output);
        }

        [Fact]
        public void ConsoleWritesTheHeightsOfAFreeFormatFile()
        {
            string folder = NewFolder();
            // The free-format line holds the name in the first 40 columns and the position after
            // it.
            File.WriteAllText(Path.Combine(folder, "in.txt"), "POINT A".PadRight(40) + "42 12 0 107 42 0\n");
            RunConsole(folder, "2\nin.txt\nout.txt\nW\n0\n");
            // The output line keeps the padded name and replaces the position with the same
            // figures as the typed point.
            Assert.Equal("POINT A".PadRight(40) + " 42 12  0.00000 252 18  0.00000  851.300   0.0200   12.500",
                File.ReadAllLines(Path.Combine(folder, "out.txt"))[0]);
        }

        [Fact]
        public void ConsoleFillsTheBlueBookHeightRecord()
        {
            string folder = NewFolder();
            // The station record carries 42 12 N and 107 42 W, the same point as the typed test.
            string station = "004560*80*0096" + "TEST STATION".PadRight(30) + "42120000000N107420000000W 277  MIA33";
            string height = "004565*86*0096 any geoid values in here     will be overwritten";
            File.WriteAllLines(Path.Combine(folder, "in.bb"), new[]
            {
                "004550*10*SURVEY",
                station,
                height,
                "004570*84*0096 dropped"
            });
            // The output copies the first two records, drops the record after the height record,
            // and writes the height into the eight characters from offset 35 of the height record.
            RunConsole(folder, "4\nin.bb\nout.bb\n0\n");
            string[] output = File.ReadAllLines(Path.Combine(folder, "out.bb"));
            Assert.Equal(3, output.Length);
            Assert.Equal("004550*10*SURVEY", output[0]);
            Assert.Equal(station, output[1]);
            Assert.Equal(height.Substring(0, 35) + " 851.300" + height.Substring(43), output[2]);
        }

        [Fact]
        public void ConsoleFormatHelpIsReachedAndLeft()
        {
            // The answers open the help with 99 and 1, leave it with an empty line, then answer 99
            // and 0. The prompt appearing after the help text shows the menu came back.
            string output = RunConsole(NewFolder(), "99\n1\n\n99\n0\n");
            Assert.Contains("RULES FOR GEOID FREE FORMAT TYPE 1", output);
            Assert.Contains("How will you give the positions?", output.Substring(output.IndexOf("RULES FOR GEOID")));
        }
    }
}
