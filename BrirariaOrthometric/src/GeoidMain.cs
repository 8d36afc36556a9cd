/*
 * Loads one geoid model's height grids, plus optional variance and distance grids, and answers
 * lookups by taking the first grid whose bounds hold the point. Main lists every const string of
 * Constants except WW as a model. For each chosen model it builds a fresh GeoidMain and then
 * serves positions from the keyboard, from free-format files or from Blue Book files. Every path
 * builds Dataset stations and passes them through Compute, which puts longitude east in 0..360
 * before lookup. The value -999 marks a point outside every grid and travels through to file
 * output unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Briraria.Orthometric
{
	/// <summary>
	/// Loads one geoid model's grids and gives the geoid height of a point; Main is the interactive
	/// console program that computes heights typed at its prompts or read from a file.
	/// </summary>
	public class GeoidMain
	{
		private List<DatFile> grids = new List<DatFile>();
		private VarDistResult varDist = new VarDistResult { Variance = new List<DatFile>(), Distance = new List<DatFile>() };

		/// <summary>
		/// Loads the model's grids from the folder, which must end with a separator; false when
		/// none of them is there.
		/// </summary>
		public bool Initialize(string folder, string model)
		{
			// Only InvalidProgramException is caught; any other failure from the loaders reaches
			// the caller.
			try
			{
				grids = DatFile.GetGeoidGrids(model, folder, true);
				varDist = DatFile.GetVarDist(model, folder, true);
				return true;
			}
			catch (InvalidProgramException)
			{
				// Clears grids, which already holds the loaded list when GetVarDist was the call
				// that threw, so GetCorrection then finds nothing.
				grids = new List<DatFile>();
				return false;
			}
		}

		/// <summary>
		/// Sets the geoid height of the point; where no loaded grid holds it the value stays as it was.
		/// </summary>
		public void GetCorrection(string latitude, string longitude, ref float correction)
		{
			// The longitude goes to Interpolate as Card2Value returns it, without the east 0..360
			// step that Compute applies.
			double height = Interpolate(grids, Utilities.Card2Value(latitude, 1), Utilities.Card2Value(longitude, 2));
			if (height != -999)
				correction = (float)height;
		}

		/// <summary>
		/// The value of the first grid whose bounds hold the point, longitude east in 0..360; -999
		/// where none does.
		/// </summary>
		private static double Interpolate(List<DatFile> files, double lat, double lon)
		{
			// Bounds are inclusive, and the top edge is min + delta*(num-1): LatMin 24, LatDelta
			// 0.5 and LatNum 3 cover 24 to 25. Where grids overlap, list order decides.
			DatFile grid = files.FirstOrDefault(g =>
				lat >= g.Header.LatMin && lat <= g.Header.LatMin + g.Header.LatDelta * (g.Header.LatNum - 1) &&
				lon >= g.Header.LonMin && lon <= g.Header.LonMin + g.Header.LonDelta * (g.Header.LonNum - 1));
			return grid == null ? -999 : grid.Interg(lat, lon);
		}

		private void Compute(Dataset station, out double height, out double stddev, out double distance)
		{
			// A west longitude is turned east: 75 W becomes 285.
			double lon = station.PosEast ? station.Lon : 360 - station.Lon;
			// Wraps any value into 0..360: -10 gives ((-10 % 360) + 360) % 360 = 350, and 370
			// gives 10.
			lon = (lon % 360 + 360) % 360;
			height = Interpolate(grids, station.Lat, lon);
			double variance = Interpolate(varDist.Variance, station.Lat, lon);
			// Keeps the -999 marker instead of taking the square root of it.
			stddev = variance == -999 ? -999 : Math.Sqrt(variance);
			distance = Interpolate(varDist.Distance, station.Lat, lon);
		}

		private static string Ask(string prompt)
		{
			Console.Write(prompt);
			// End of input reads as "0", which ends both menus.
			return Console.ReadLine() ?? "0";
		}

		public static void Main()
		{
			string[] models = typeof(Constants).GetFields()
				.Where(f => f.IsLiteral && f.FieldType == typeof(string) && f.Name != nameof(Constants.WW))
				.Select(f => (string)f.GetValue(null)).ToArray();

			while (true)
			{
				Console.Write("\nWhich geoid model?\n");
				for (int i = 0; i < models.Length; i++)
					Console.Write("  {0,2} = {1}\n", i + 1, models[i]);
				// Text that does not parse leaves choice at 0 and ends the program.
				int.TryParse(Ask("   0 = End Program\n  -> "), out int choice);
				if (choice <= 0 || choice > models.Length)
					return;

				string model = models[choice - 1];
				int iModel = model == Constants.US_GEOID12B ? 13 : 0;
				var main = new GeoidMain();
				// A model whose grids are missing returns to the model menu.
				if (!main.Initialize(DatFile.GetDir(iModel), model))
					continue;
				// The WSD layouts are used only when both the variance and the distance lists
				// loaded.
				bool hasVarDist = main.varDist.Variance.Count > 0 && main.varDist.Distance.Count > 0;

				while (true)
				{
					string input = Ask("\nHow will you give the positions?\n   1 = Keyboard\n   2 = Free Format Type 1 file\n   3 = Free Format Type 2 file\n   4 = NGS Blue Book file\n  99 = Explain the formats\n   0 = End Program\n  -> ");
					if (input == "0")
						return;
					if (input == "99")
					{
						// A false result from Print ends the program.
						if (!Explanation.Print())
							return;
						continue;
					}
					if (input == "1")
						main.FromKeyboard(iModel, hasVarDist);
					else if (input == "2" || input == "3")
						main.FromFreeFormat(input == "2" ? Format.FF1 : Format.FF2, iModel, hasVarDist);
					else if (input == "4")
						main.FromBlueBook();
					else
						break;
				}
			}
		}

		private void FromKeyboard(int iModel, bool hasVarDist)
		{
			var station = new Dataset { Text = Ask("\nStation name (up to 40 characters) -> ") };
			station.Lat = Utilities.Card2Value(Ask("Latitude, positive North (deg, deg min or deg min sec) -> "), 1);
			station.Lon = Utilities.Card2Value(Ask("Longitude (deg, deg min or deg min sec) -> "), 2);
			// Any answer other than E counts as West.
			station.PosEast = Ask("Is that longitude positive East or West? (E/W) -> ").Trim().ToUpper() == "E";
			Compute(station, out double height, out double stddev, out double distance);
			// Only the keyboard path reports a miss; the file paths write the -999 height as it
			// is.
			if (height == -999)
				Console.Write("\nThe point is outside the model's grids.\n");
			else
				station.Write(hasVarDist ? Format.FF4WSD : Format.FF4, null, height, iModel, stddev, distance);
			Console.Write("\n");
		}

		private void FromFreeFormat(Format format, int iModel, bool hasVarDist)
		{
			string inputFile = Ask("\nInput file name -> ");
			string outputFile = Ask("Output file name -> ");
			bool posEast = Ask("Are the longitudes positive East or West? (E/W) -> ").Trim().ToUpper() == "E";
			// FF2 input is written as FF2, and FF1 input as FF1WSD or FF1.
			Format output = format == Format.FF2 ? Format.FF2 : hasVarDist ? Format.FF1WSD : Format.FF1;
			using (var stream = new FileStream(outputFile, FileMode.Create, FileAccess.Write))
			{
				foreach (Dataset station in Dataset.Read(inputFile, format))
				{
					// One E/W answer applies to every record in the file.
					station.PosEast = posEast;
					Compute(station, out double height, out double stddev, out double distance);
					station.Write(output, stream, height, iModel, stddev, distance);
				}
			}
			Console.Write("\nResults written to {0}\n", outputFile);
		}

		/// <summary>
		/// *80* records give the positions, the *86* record of the same station gets the geoid
		/// height in columns 36-43, *84* records are dropped and every other record passes through.
		/// </summary>
		private void FromBlueBook()
		{
			string inputFile = Ask("\nInput file name -> ");
			string outputFile = Ask("Output file name -> ");
			var heights = new Dictionary<string, double>();
			using (var writer = new StreamWriter(outputFile))
			{
				foreach (string card in File.ReadLines(inputFile))
				{
					// Characters 7-10 hold the record code and 11-14 the station key; lines
					// shorter than 14 characters pass through untouched.
					string record = card.Length >= 14 ? card.Substring(6, 4) : string.Empty;
					if (record == "*84*")
						continue;
					if (record == "*80*")
					{
						Position position = Readers.BB80LL(card);
						var station = new Dataset
						{
							Lat = card[55] == 'S' ? -position.Lat : position.Lat,
							Lon = position.Lon,
							PosEast = card[68] == 'E'
						};
						Compute(station, out double height, out _, out _);
						// A later *80* card with the same key replaces the earlier height.
						heights[card.Substring(10, 4)] = height;
					}
					string line = card;
					// An *86* card changes only when its *80* card came earlier in the file and
					// fell inside a grid.
					if (record == "*86*" && heights.TryGetValue(card.Substring(10, 4), out double geoidHt) && geoidHt != -999)
					{
						// Padding to 43 characters lets Substring(43) succeed on short cards, and
						// the height is spliced over characters 36-43.
						line = card.PadRight(43);
						line = line.Substring(0, 35) + Utilities.Format(geoidHt, 8, 3, true) + line.Substring(43);
					}
					writer.WriteLine(line);
				}
			}
			Console.Write("\nResults written to {0}\n", outputFile);
		}
	}
}
