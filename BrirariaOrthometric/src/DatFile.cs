/*
 * Reads gridded binary height files and estimates values at a latitude/longitude. Each file starts
 * with a 44-byte header: four doubles, then three 32-bit integers. Cells follow as 4-byte floats
 * in row-major order, one row per latitude. The constructor reads the header once. The query
 * methods then open a fresh stream through GetBinaryReader for each read, seeking to a computed
 * byte offset. Static helpers pick a directory, either from a table or by asking on the console,
 * and load the named grid files a model needs as DatFile instances.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Briraria.Orthometric
{
	/// <summary>
	/// Wraps one grid file. The header is read at construction, and the cell data is read on demand
	/// by byte offset.
	/// </summary>
	public class DatFile : IDisposable
	{
		/// <summary>
		/// Holds the stream opened last. The constructor sets it, and GetBinaryReader replaces it
		/// on every call.
		/// </summary>
		FileStream handle;
		/// <summary>
		/// Grid origin, spacing, dimensions and byte-order marker, filled by ReadHeader and read by
		/// every query method.
		/// </summary>
		public GridHeader Header { get; set; }

		public string Filename { get; set; }

		public bool Geoid { get; set; }

		public bool Variance { get; set; }

		public bool Distance { get; set; }

		/// <summary>
		/// Full path kept so GetBinaryReader can reopen the file for each read.
		/// </summary>
		private string path;

		/// <summary>
		/// Initializes a new instance of the <see cref="Briraria.Orthometric.DatFile"/> class.
		/// </summary>
		/// <param name="path">The dat file path.</param>
		public DatFile(string path)
		{
			this.handle = new FileStream(path, FileMode.Open, FileAccess.Read);
			this.Filename  = Path.GetFileName(path);
			// ReadHeader runs before path is stored; it only uses the stream opened just above.
			this.ReadHeader();
			this.path = path;
		}

		/// <summary>
		/// Releases all resources used by this <see cref="Briraria.Orthometric.DatFile"/> object.
		/// </summary>
		public void Dispose()
		{
			// Nulling the stream after closing makes a second Dispose, such as from the finalizer,
			// do nothing.
			if (this.handle != null)
			{
				this.handle.Close();
				this.handle = null;
			}
		}

		/// <summary>
		/// Releases all resources used by this <see cref="Briraria.Orthometric.DatFile"/> object.
		/// </summary>
		~DatFile()
		{
			this.Dispose();
		}

		/// <summary>
		/// Reads the dat file's header information.
		/// </summary>
		private void ReadHeader()
		{
			this.Header = new GridHeader();

			// Rewinds to byte 0, because the header occupies the first 44 bytes: 4 doubles × 8 + 3
			// ints × 4.
			this.handle.Seek(0, SeekOrigin.Begin);
			// Disposing a BinaryReader closes its underlying stream by default, so later reads go
			// through GetBinaryReader instead of handle.
			using (BinaryReader bin = new BinaryReader(this.handle))
			{
				this.Header.LatMin = bin.ReadDouble();
				this.Header.LonMin = bin.ReadDouble();
				this.Header.LatDelta = bin.ReadDouble();
				this.Header.LonDelta = bin.ReadDouble();
				this.Header.LatNum = bin.ReadInt32();
				this.Header.LonNum = bin.ReadInt32();
				this.Header.IKind = bin.ReadInt32();
			}

			// IKind is compared exactly as read. Any value other than 1 is taken to mean the other
			// six fields need their bytes reversed; IKind itself is left unflipped.
			if (this.Header.IKind != 1)
			{
				this.Header.LatMin = EdianFlip.FlipBytes(this.Header.LatMin);
				this.Header.LonMin = EdianFlip.FlipBytes(this.Header.LonMin);
				this.Header.LatDelta = EdianFlip.FlipBytes(this.Header.LatDelta);
				this.Header.LonDelta = EdianFlip.FlipBytes(this.Header.LonDelta);
				this.Header.LatNum = EdianFlip.FlipBytes(this.Header.LatNum);
				this.Header.LonNum = EdianFlip.FlipBytes(this.Header.LonNum);
			}
		}

		/// <summary>
		/// Opens a new read-only stream on the stored path, seeks to offset, and returns a reader
		/// that owns it. Callers wrap the result in using so the stream is closed after each read.
		/// </summary>
		public BinaryReader GetBinaryReader(int offset, SeekOrigin origin = SeekOrigin.Begin)
		{
			this.handle = new FileStream(this.path, FileMode.Open, FileAccess.Read);
			this.handle.Seek(offset, origin);
			return new BinaryReader(this.handle);
		}

		/// <summary>
		/// Maps a model number to a fixed directory that GetDir tries before prompting. Keys 1 and
		/// 9 share a path, and 8 and 10 have no entry.
		/// </summary>
		private static Dictionary<int, string> Directories = new Dictionary<int, string>
		{
			{ 1, "/ngslib/data/Geoid/Geoid99/" }, { 2, "/ngslib/data/Geoid/G99sss/" }, { 3, "/ngslib/data/Geoid/Geoid03/" }, { 4, "/ngslib/data/Geoid/USGG2003/" }, { 5, "/ngslib/data/Geoid/Geoid06/" }, { 6, "/ngslib/data/Geoid/USGG2009/Format_unix/" }, { 7, "/ngslib/data/Geoid/Geoid09/Format_unix/" }, { 9, "/ngslib/data/Geoid/Geoid99/" }, { 11, "/ngslib/data/Geoid/USGG2012/" }, { 12, "/ngslib/data/Geoid/Geoid12A/" }, { 13, "/ngslib/data/Geoid/Geoid12B/" }
		};


		/// <summary>
		/// Returns the geoid height for the specified lat/lon, using Inverse Distance Weighting.
		/// </summary>
		/// <param name="xlat">latitude in degrees (decimal)</param>
		/// <param name="xlon">longitude in degrees (decimal)</param>
		/// <returns>geoid height in meters</returns>
		public double IntergIDW(double xlat, double xlon)
		{
			double latMin = this.Header.LatMin;
			double lonMin = this.Header.LonMin;
			double latDelta = this.Header.LatDelta;
			double lonDelta = this.Header.LonDelta;
			int latNum = this.Header.LatNum;
			int lonNum = this.Header.LonNum;
			int iKind = this.Header.IKind;
			// Edge coordinate of the last row or column. For example, latMin 24, latDelta 0.5 and
			// latNum 5 give latMax 26.
			double latMax = latMin + latDelta * (latNum - 1);
			double lonMax = lonMin + lonDelta * (lonNum - 1);
			// Points outside the grid are printed to the console and then rejected with an
			// exception; no value is returned.
			if (xlat < latMin)
			{
				Console.Write("Error: Latitude below minimum bound\n       Lat = {0}   latMin = {1}\n", xlat, latMin);
				throw new InvalidProgramException();
			}
			if (xlat > latMax)
			{
				Console.Write("Error: Latitude above minimum bound\n       Lat = {0}   latMax = {1}\n", xlat, latMax);
				throw new InvalidProgramException();
			}
			if (xlon < lonMin)
			{
				Console.Write("Error: Longitude below minimum bound\n       Lon = {0}   lonMin = {1}\n", xlon, lonMin);
				throw new InvalidProgramException();
			}
			if (xlon > lonMax)
			{
				Console.Write("Error: Longitude above minimum bound\n       Lon = {0}   lonMax = {1}\n", xlon, lonMax);
				throw new InvalidProgramException();
			}

			// Fractional row and column positions. Flooring them gives the grid node at the
			// south-west corner of the cell that holds the point.
			double d_row = (xlat - latMin) / latDelta;
			double d_col = (xlon - lonMin) / lonDelta;
			int i_row = (int)Math.Floor(d_row);
			int i_col = (int)Math.Floor(d_col);
			double i_lat = latMin + latDelta * i_row;
			double i_lon = lonMin + lonDelta * i_col;
			// If the point lies within 0.0001 degrees of that corner node in both axes, the stored
			// value is returned as is, without interpolation.
			if (Math.Abs(xlat - i_lat) <= 0.0001 && Math.Abs(xlon - i_lon) <= 0.0001)
			{
				// Skips the 44-byte header, then counts 4 bytes per cell in row-major order. For
				// example, lonNum 10, i_row 3 and i_col 4 give 44 + 4 × 34 = 180.
				int offset = 44 + 4 * (i_row * lonNum + i_col);
				using (BinaryReader bin = this.GetBinaryReader(offset, SeekOrigin.Begin))
				{
					float num = bin.ReadSingle();
					if (iKind != 1)
					{
						num = EdianFlip.FlipBytes(num);
					}

					return num;
				}
			}

			List<IDWPoint> pts = new List<IDWPoint>();

			// A 6×6 window spans rows i_row−2 to i_row+3, so it needs two rows below and three
			// above. With latNum 100, i_row must be 2 to 96, keeping the top row at 99 or less.
			if (i_row >= 2 && i_row < latNum - 3 && i_col >= 2 && i_col < lonNum - 3)
			{
				pts = extract(i_row - 2, i_col - 2, 6, 6);
			}
			else if (i_row >= 1 && i_row < latNum - 2 && i_col >= 1 && i_col < lonNum - 2)
			{
				// Near an edge, a 4×4 window from i_row−1 to i_row+2 is tried. Nearer still, only
				// the 2×2 corners of the cell are used.
				pts = extract(i_row - 1, i_col - 1, 4, 4);
			}
			else
			{
				pts = extract(i_row, i_col, 2, 2);
			}
			// The chosen nodes, with their coordinates, are combined by inverse-distance weighting
			// in Utilities.IDWInterpolate.
			return Utilities.IDWInterpolate(xlat, xlon, pts.ToArray());

		}

		/// <summary>
		/// Gets the grid data.
		/// </summary>
		/// <param name="xlat">latitude in degrees (decimal)</param>
		/// <param name="xlon">longitude in degrees (decimal)</param> 
		/// <returns>geoid height in meters</returns>
		public double Interg(double xlat, double xlon)
		{
			double latMin = this.Header.LatMin;
			double lonMin = this.Header.LonMin;
			double latDelta = this.Header.LatDelta;
			double lonDelta = this.Header.LonDelta;
			int latNum = this.Header.LatNum;
			int lonNum = this.Header.LonNum;
			int iKind = this.Header.IKind;
			double latMax = latMin + latDelta * (latNum - 1);
			double lonMax = lonMin + lonDelta * (lonNum - 1);
			if (xlat < latMin)
			{
				Console.Write("Error: Latitude below minimum bound\n       Lat = {0}   latMin = {1}\n", xlat, latMin);
				throw new InvalidProgramException();
			}
			if (xlat > latMax)
			{
				Console.Write("Error: Latitude above minimum bound\n       Lat = {0}   latMax = {1}\n", xlat, latMax);
				throw new InvalidProgramException();
			}
			if (xlon < lonMin)
			{
				Console.Write("Error: Longitude below minimum bound\n       Lon = {0}   lonMin = {1}\n", xlon, lonMin);
				throw new InvalidProgramException();
			}
			if (xlon > lonMax)
			{
				Console.Write("Error: Longitude above minimum bound\n       Lon = {0}   lonMax = {1}\n", xlon, lonMax);
				throw new InvalidProgramException();
			}


			// d_row and d_col are floating point indices
			double d_row = (xlat - latMin) / latDelta;
			double d_col = (xlon - lonMin) / lonDelta;
			int i_row = (int)Math.Floor(d_row);
			int i_col = (int)Math.Floor(d_col);
			double i_lat = latMin + latDelta * i_row;
			double i_lon = lonMin + lonDelta * i_col;
			// The snap-to-node check and the byte offset here match IntergIDW. Only the
			// interpolation method after it differs.
			if (Math.Abs(xlat - i_lat) <= 0.0001 && Math.Abs(xlon - i_lon) <= 0.0001)
			{
				float num = 0.0f;
				int offset = 44 + 4 * (i_row * lonNum + i_col);
				using (BinaryReader bin = this.GetBinaryReader(offset, SeekOrigin.Begin))
				{
					num = bin.ReadSingle();
				}
				if (iKind != 1)
				{
					num = EdianFlip.FlipBytes(num);
				}

				return num;
			}

			// The same window rules as IntergIDW choose a 6×6 spline, then a 4×4 spline, then
			// bilinear interpolation. This instance is passed so those routines can reach the
			// grid.
			if (i_row >= 2 && i_row < latNum - 3 && i_col >= 2 && i_col < lonNum - 3)
			{
				return Utilities.Spline6(xlat, xlon, this);
			}
			else if (i_row >= 1 && i_row < latNum - 2 && i_col >= 1 && i_col < lonNum - 2)
			{
				return Utilities.Spline4(xlat, xlon, this);
			}

			return Utilities.Bilin(xlat, xlon, this);
		}

		/// <summary>
		/// Builds the list of points for IntergIDW from a rectangular block of the grid, starting
		/// at startrow and startcol.
		/// </summary>
		private List<IDWPoint>

		extract(int startrow, int startcol, int numrows, int numcols)
		{
			/*
		 *  this function is for use with the IntergIDW function.  it extracts a
		 *  subset of data(nrows * ncols) from the array and places it in the
		 *  pts structure
		 */

			double latMin = this.Header.LatMin;
			double lonMin = this.Header.LonMin;
			double latDelta = this.Header.LatDelta;
			double lonDelta = this.Header.LonDelta;
			int latNum = this.Header.LatNum;
			int lonNum = this.Header.LonNum;
			int iKind = this.Header.IKind;

			List<IDWPoint> pts = new List<IDWPoint>();
			for (int row = 0; row < numrows; row++)
			{
				int irow = startrow + row;
				double lat = latMin + latDelta * irow;
				// Byte offset of the block's first cell in this row. The cells of a row are
				// contiguous, so numcols values can be read in sequence.
				int offset = 44 + 4 * (irow * lonNum + startcol);

				// Opens one reader per row. A new seek is needed because consecutive rows of the
				// block are lonNum cells apart in the file.
				using (BinaryReader bin = this.GetBinaryReader(offset, SeekOrigin.Begin))
				{
					for (int col = 0; col < numcols; col++)
					{
						int icol = startcol + col;
						double lon = lonMin + lonDelta * icol;
						// Each value is byte-swapped under the same IKind rule as the header, then
						// paired with its node's latitude and longitude.
						float num = bin.ReadSingle();
						if (iKind != 1)
						{
							num = EdianFlip.FlipBytes(num);
						}

						var p = new IDWPoint(lat, lon, num);
						Debug.Write("  extracting {0},{1} at {2},{3} = {4}\n", irow, icol, lat, lon, num);
						pts.Add(p);
					}
				}
			}

			return pts;
		}

		public static bool

	IsLinux
		{
			get
			{
				PlatformID p = Environment.OSVersion.Platform;
				// Value 128 is the Unix value reported by older Mono runtimes.
				return p == PlatformID.Unix || p == PlatformID.MacOSX || (int)p == 128;
			}
		}



		/// <summary>
		/// Returns a directory path ending in the platform separator, so callers can append file
		/// names directly.
		/// </summary>
		public static string GetDir(int iModel)
		{
			string dirName;
			if (Directories.ContainsKey(iModel))
			{
				dirName = Directories[iModel];

				// The table path is tried only when IsLinux is false. There it gets a "C:" prefix
				// and backslash separators, and is used only if that directory exists. On
				// Unix-like systems the user is always prompted.
				if (!IsLinux)
				{
					dirName = "C:" + dirName;
					dirName = dirName.Replace('/', Path.DirectorySeparatorChar);
					if (Directory.Exists(dirName))
					{
						Console.Write("\nFound Autodir: {0}\nUsing this.\n", dirName);
						return dirName;
					}
				}
			}

			Console.Write(new string('-', 70) + "\n");
			Console.Write("\r\nWhat is the **FULL** directory name(including trailing slashes)\r\nwhere the geoid(*.bin) files may be found ?\r\n    ( Unix Example: /export/home/geoid09/ )\r\n    ( PC   Example: C:\\\\GEOID09\\\\ )\r\n    Hit<RETURN> to default to the current directory\r\n    -> ");
			dirName = Console.ReadLine();
			// Pressing return with no text selects the process's current working directory.
			if (dirName == "")
			{
				dirName = Environment.CurrentDirectory;
			}
			// A directory that does not exist is only reported. It is still returned, and missing
			// files show up later when the grids are loaded.
			if (!Directory.Exists(dirName))
			{
				Console.Write("\nInvalid directory: " + dirName + "\n");
			}

			// Appends the separator if it is missing, so "/data/geoid" becomes "/data/geoid/" on
			// Unix.
			if (!dirName.EndsWith(Path.DirectorySeparatorChar.ToString() ?? ""))
			{
				dirName += Path.DirectorySeparatorChar;
			}

			return dirName;
		}

		/// <summary>
		/// Loads the grid files for a model, chosen by comparing szModel exactly against the labels
		/// below. Every file found becomes an open DatFile.
		/// </summary>
		public static List<DatFile>

	GetGeoidGrids(string szModel, string dirName, bool isSubr)
		{
			List<DatFile> ret = new List<DatFile>();
			string suffix = ".bin";

			Console.Write("\nGetting GEOID files from: {0}\n", dirName);

			// Builds dirName + name + ".bin". The file is opened if it exists; otherwise it is
			// reported and skipped.
			Action<string> add = fname =>
			{
				fname = dirName + fname + suffix;
				if (File.Exists(fname))
				{
					ret.Add(new DatFile(fname));
				}
				else
				{
					Console.Write("File not found: {0}\n", fname);
				}
			};

			// Adds numbered files name1 up to name<count>, with no zero padding. For example,
			// ("g2018p", 8) tries g2018p1 through g2018p8.
			Action<string, int> addSetNoPad = (string b, int count) =>
			{
				for (int i = 1; i <= count; i++)
				{
					add(b + i);
				}
			};

			// Uses the single combined file when it exists. Otherwise it falls back to the
			// numbered set, so the two are never both loaded.
			Action<string, string, int> addSingleOrSet = (string single, string b, int count) =>
		{
			if (File.Exists(dirName + single + suffix))
			{
				add(single);
			}
			else
			{
				addSetNoPad(b, count);
			}
		};


			if (szModel == "GEOID12B / NAVD88 (NAD83 2011/PA11/MA11)")
			{
				addSingleOrSet("g2012bu0", "g2012bu", 8);
				addSingleOrSet("g2012ba0", "g2012ba", 4);
				add("g2012bh0");
				add("g2012bg0");
				add("g2012bs0");
				add("g2012bp0");
			}
			else if (szModel == "CGG2013a / CGVD2013 (NAD83 CSRS)")
			{
				add("CGG2013an83");
			}
			else if (szModel == "CGG2013a / CGVD2013 (ITRF 2008)")
			{
				add("CGG2013ai08");
			}
			else if (szModel == "HTv2.0 / CGVD28 (NAD83 CSRS)")
			{
				add("HT2_0");
			}
			else if (szModel == "AUSGeoid09 / AHD71 (GDA94)")
			{
				add("AUSGeoid09");
			}
			else if (szModel == "AUSGeoid2020 / AHD71 (GDA2020)")
			{
				add("AUSGeoid2020");
			}
			else if (szModel == "SWEN17 / RH 2000 (SWEREF 99)")
			{
				add("SWEN17_RH2000");
			}
			else if (szModel == "MAPGEO2015 / DVB-I (SIRGAS 2000)")
			{
				add("MAPGEO2015_SIRGAS");
			}
			else if (szModel == "CRD-GV")
			{
				add("NBC00_30S_CRD");
			}
			else if (szModel == "GEOID18 / NAVD88 (NAD83 2011)")
			{
				addSingleOrSet("g2018p0", "g2018p", 8);
				addSingleOrSet("g2018u0", "g2018u", 4);
			}
			else if (szModel == "IceGeoid2011 / ISH2004 (ISN93)")
			{
				add("IceGeoid2011_ISN93");
			}
			else if (szModel == "IceGeoid2011 / ISH2004 (ISN2004)")
			{
				add("IceGeoid2011_ISN2004");
			}
			else if (szModel == "IceGeoid2011 / ISH2004 (ISN2016)")
			{
				add("IceGeoid2011_ISN2016");
			}
			else if (szModel == "GCG2016 / DHHN2016 (ETRS89-DREF91)")
			{
				add("GCG2016");
			}
			else if (szModel == "HTMVBC00 / CGVD28 (NAD83 CSRS)")
			{
				add("HTMVBC00_Abb");
			}
			else if (szModel == "RAC09_Corse / NGF-IGN78 (RGF93)")
			{
				add("RAC09_Corse");
			}
			else if (szModel == "RAF09 / NGF-IGN69 (RGF93)")
			{
				add("RAF09_Sete");
			}
			else if (szModel == "RAF20 / NGF-IGN69 (RGF93 v2b)")
			{
				add("RAF20");
			}
			else if (szModel == "RAGTBT2016 / GUAD88 (RGAF09)")
			{
				add("RAGTBT2016");
			}
			else if (szModel == "RAGTBT2016 / IGN1988 (WGS84)")
			{
				add("RAGTBTW842016");
			}
			else if (szModel == "RALD2016 / GUAD2008LD (RGAF09)")
			{
				add("RALD2016");
			}
			else if (szModel == "RALD2016 / IGN1992LD (WGS84)")
			{
				add("RALDW842016");
			}
			else if (szModel == "RALS2016 / GUAD88LS (RGAF09)")
			{
				add("RALS2016");
			}
			else if (szModel == "RALS2016 / IGN1988LS (WGS84)")
			{
				add("RALSW842016");
			}
			else if (szModel == "RAMG2016 / GUAD88MG (RGAF09)")
			{
				add("RAMG2016");
			}
			else if (szModel == "RAMG2016 / IGN1988MG (WGS84)")
			{
				add("RAMGW842016");
			}
			else if (szModel == "GGGUY15 / GUYA77 (RGFG95)")
			{
				add("ggguy15");
			}
			else if (szModel == "RAMART2016 / MART87 (RGAF09)")
			{
				add("RAMART2016");
			}
			else if (szModel == "GGM00v2 / MART87 (WGS84)")
			{
				add("ggm00v2_Martinique_WGS84");
			}
			else if (szModel == "RAR07 / REUN89 (RGR92)")
			{
				add("RAR07_bl");
			}
			else if (szModel == "GG10_SBv2 / GUAD88SB (RGAF09)")
			{
				add("gg10_sbv2");
			}
			else if (szModel == "GG10_SMv2 / GUAD88SM (RGAF09)")
			{
				add("gg10_smv2");
			}

			// An unrecognised model label, or a directory without the files, leaves the list empty
			// and ends the run with an exception.
			if (ret.Count < 1)
			{
				Console.Write("\nNo files were found! Aborting.\n");
				throw new InvalidProgramException();
			}

			// Marks each loaded grid as a geoid-height grid.
			foreach (var r in ret)
			{
				r.Geoid = true;
			}

			return ret;
		}

		/// <summary>
		/// Collects matching variance ("v" prefix) and distance ("d" prefix) grid files for a
		/// model. Only the GEOID12B label has entries.
		/// </summary>
		public static VarDistResult

	GetVarDist(string szModel, string dirnam, bool is_subr)
		{
			List<DatFile> variance = new List<DatFile>();
			List<DatFile> distance = new List<DatFile>();

			Func<string, int, bool> addGridSet = (name, num) =>
			{
				// With num 0 the files form one pair: both files must exist, or neither is added,
				// so the two lists stay in step.
				if (num == 0)
				{
					string vFile = dirnam + "v" + name + ".bin";
					string dFile = dirnam + "d" + name + ".bin";
					if (File.Exists(vFile) && File.Exists(dFile))
					{
						variance.Add(new DatFile(vFile));
						distance.Add(new DatFile(dFile));
						return true;
					}
					return false;
				}

				// With num above 0, each numbered file is added on its own, so the two lists can
				// end up with different lengths.
				for (int i = 1; i <= num; i++)
				{
					string vFile = dirnam + "v" + name + i + ".bin";
					string dFile = dirnam + "d" + name + i + ".bin";
					if (File.Exists(vFile))
					{
						variance.Add(new DatFile(vFile));
					}
					if (File.Exists(dFile))
					{
						distance.Add(new DatFile(dFile));
					}
				}
				return true;
			};


			if (szModel == "GEOID12B / NAVD88 (NAD83 2011/PA11/MA11)")
			{

				addGridSet("2012bu0", 0);
				addGridSet("2012AK", 0);
				addGridSet("2012GUAM", 0);
				addGridSet("2012AS", 0);
				addGridSet("2012PRVI", 0);
			}

			// Finding no files here is only reported. Unlike GetGeoidGrids, it returns empty lists
			// instead of throwing.
			if (variance.Count == 0 && distance.Count == 0)
			{
				Console.Write(" * **No variance and distance grid files were found for this model.\n");
			}

			return new VarDistResult
			{
				Variance = variance,
				Distance = distance
			};
		}
	}
}
