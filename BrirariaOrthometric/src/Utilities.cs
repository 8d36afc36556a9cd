/*
 * Numeric helpers for grids held in a DatFile and for coordinate text. Bilin, Spline4 and Spline6
 * locate a point's cell from the header's minimum, spacing and counts. They read 4-byte float
 * nodes at byte 44 + 4·(row·columns + column), byte-swap them unless IKind is 1, and interpolate.
 * The spline methods run InitSP and then Spline on each row, and again across the row results.
 * DMS2DD, DD2DMS and Card2Value convert degree text, ComputeDist supplies IDWInterpolate's
 * distances, and the rest convert units or pad numbers.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;


namespace Briraria.Orthometric
{
	public static class Utilities{

		/// <summary>
		/// Bilinear interpolation: row index grows with latitude from LatMin, column index with
		/// longitude from LonMin. Rows irown and irown+1 and columns icoln and icoln+1 are read
		/// with no bounds check, so the point must lie inside the grid.
		/// </summary>
		public static double Bilin(double latdd, double londd, DatFile file)
		{

			double latMin = file.Header.LatMin;
			double lonMin = file.Header.LonMin;
			double latDelta = file.Header.LatDelta;
			double lonDelta = file.Header.LonDelta;
			int latRowNum = file.Header.LatNum;
			int lonColNum = file.Header.LonNum;
			int ikind = file.Header.IKind;

			double latMax = latMin + latDelta * (latRowNum - 1 );
			double lonMax = lonMin + lonDelta * (lonColNum - 1 );
			Debug.Write(" In function spline4:\r\n" +
							"  latMin      = {0}\r\n" +
							"  lonMin      = {1}\r\n" +
							"  latDelta    = {2}\r\n" +
							"  lonDelta    = {3}\r\n" +
							"  latRowNum   = {4}\r\n" +
							"  lonColNum   = {5}\r\n" +
							"  ikind       = {6}\r\n" +
							"  latMax      = {7}\r\n" +
							"  lonMax      = {8}",
							latMin, lonMin, latDelta, lonDelta, latRowNum, lonColNum, ikind, latMax, lonMax);

			// Fractional grid positions: latMin 40, latDelta 0.25 and latdd 40.6 give rowCounter
			// 2.4, so irown is 2 and gridX is 0.4; gridY comes from columns the same way.
			double rowCounter = (latdd - latMin) / (latDelta);
			double colCounter = (londd - lonMin) / (lonDelta);

			int irown = (int)Math.Floor(rowCounter);
			int icoln = (int)Math.Floor(colCounter);

			double rowVal = latMin + latDelta * irown;
			double colVal = lonMin + lonDelta * icoln;

			double gridX = rowCounter - irown;
			double gridY = colCounter - icoln;

			double complementX = 1.0 - gridX;
			double complementY = 1.0 - gridY;

			Debug.Write("in bilin: ---------------------------\r\n" +
							   "  row_counter = {0}\r\n" +
							   "  col_counter = {1}\r\n" +
							   "  irown       = {2}\r\n" +
							   "  icoln       = {3}\r\n" +
							   "  xx          = {4}\r\n" +
							   "  yy          = {5}\r\n" +
							   "  latdd       = {6}\r\n" +
							   "  londd       = {7}\r\n" +
							   "  row_val     = {8}\r\n" +
							   "  (Nlat) should be: row_val < latdd\r\n" +
							   "  col_val     = {9}\r\n" +
							   "  (Elon) should be: col_val < londd",
							   rowCounter, colCounter, irown, icoln, gridY, gridX, latdd, londd, rowVal, colVal);

			float loLeft = 0.0f, loRight = 0.0f, upLeft = 0.0f, upRight = 0.0f;

			// Each node gets its own reader at byte 44 + 4·(row·lonColNum + column). With
			// lonColNum 100, irown 2 and icoln 5 that is 44 + 4·205 = 864, and the right neighbour
			// lies 4 bytes later.
			using ( BinaryReader r = file.GetBinaryReader(44 + 4 * (irown * lonColNum + icoln), SeekOrigin.Begin)){
				loLeft = r.ReadSingle();
			}

			using ( BinaryReader r = file.GetBinaryReader(44 + 4 * (irown * lonColNum + icoln + 1), SeekOrigin.Begin)){
				loRight = r.ReadSingle();
			}

			// At or above latMax, or less than 0.0001 below it, there is no upper row to read, so
			// only the two lower nodes are blended along longitude. gridY + complementY is 1, so
			// this is plain linear weighting. The byte swap is repeated here because this path
			// returns before the general one.
			if((latMax - latdd) < 0.0001){
				//convert endian
				if(ikind != 1){
				   loLeft = EdianFlip.FlipBytes(loLeft);
				   loRight = EdianFlip.FlipBytes(loRight);
				}


				return  loLeft * complementY/(gridY +complementY)+
						loRight * gridY/(gridY+complementY);
			}

			using ( BinaryReader r = file.GetBinaryReader(44 + 4 * ((irown+1) * lonColNum + icoln), SeekOrigin.Begin)){
				upLeft = r.ReadSingle();
			}

			using ( BinaryReader r = file.GetBinaryReader(44 + 4 * ((irown+1) * lonColNum + icoln + 1), SeekOrigin.Begin)){
				upRight = r.ReadSingle();
			}

			//convert endian
			if(ikind != 1){
				loLeft = EdianFlip.FlipBytes(loLeft);
				loRight = EdianFlip.FlipBytes(loRight);
				upLeft = EdianFlip.FlipBytes(upLeft);
				upRight = EdianFlip.FlipBytes(upRight);
			}

			// The four weights sum to 1: with gridX 0.4 and gridY 0.25 they are 0.45, 0.15, 0.30
			// and 0.10 for loLeft, loRight, upLeft and upRight.
			var val =
					loLeft * complementX * complementY +
					loRight * gridY * complementX +
					upLeft * complementY * gridX +
					upRight * gridY * gridX;

			Debug.Write("in bilin:\r\n" +
							"---------------------------------------\r\n" +
							"LoLeft = {0}              LoRight = {1}\r\n" +
							"             val = {2}                 \r\n" +
							"UpLeft = {3}              UpRight = {4}\r\n" +
							"---------------------------------------- ",
							loLeft, loRight, val, upLeft, upRight);

			return val;
		}

		/// <summary>
		/// Converts both points to Earth-centred Cartesian coordinates on the ellipsoid, with
		/// height r of 0, and returns the straight-line chord between them in meters. For short
		/// spans the chord is close to the surface distance.
		/// </summary>
		public static double ComputeDist(double rlat1, double rlon1, double rlat2, double rlon2){
			double r = 0.0;

			double lat_rad = ToRadians(rlat1);
			double lon_rad = ToRadians(rlon1);

			// an is the prime-vertical radius AX / sqrt(1 − E2·sin²φ); z is scaled by 1 − E2 for
			// the ellipsoid.
			double w = Math.Sqrt(1.0 - Constants.E2 * Math.Sin(lat_rad) * Math.Sin(lat_rad));
			double an = Constants.AX / w;
			double x_1 = ((an+r) * Math.Cos(lat_rad)*Math.Cos(lon_rad));
			double y_1 = ((an+r) * Math.Cos(lat_rad)*Math.Sin(lon_rad));
			double z_1 = ((1.0- Constants.E2) * (an+r) * Math.Sin(lat_rad));


			lat_rad = ToRadians(rlat2);
			lon_rad = ToRadians(rlon2);

			w = Math.Sqrt(1.0 - Constants.E2 * Math.Sin(lat_rad) * Math.Sin(lat_rad));
			an = Constants.AX / w;
			double x_2 = ((an+r) * Math.Cos(lat_rad)*Math.Cos(lon_rad));
			double y_2 = ((an+r) * Math.Cos(lat_rad)*Math.Sin(lon_rad));
			double z_2 = ((1.0- Constants.E2) * (an+r) * Math.Sin(lat_rad));

			double x = 0.0;
			double y = 0.0;
			double z = 0.0;

			if(x_2 > x_1){
				x = x_2 - x_1;
			}
			else{
				x = x_1 - x_2;
			}

			if(y_2 > y_1){
				y = y_2 - y_1;
			}
			else{
				y = y_1 - y_2;
			}

			if(z_2 > z_1){
				z = z_2 - z_1;
			}
			else{
				z = z_1 - z_2;
			}

			double x2 = x * x;
			double y2 = y * y;
			double z2 = z * z;

			return Math.Sqrt(x2 + y2 + z2);
		}

		/// <summary>
		/// Takes the digits after the decimal point from the invariant ToString text. This depends
		/// on no exponent form; e.g. 12.25 gives 0.25.
		/// </summary>
		public static double Fractional(double d){

			string str = d.ToString(CultureInfo.InvariantCulture);

			// Text with no '.' gives 0, so 12.0 printed as "12" and exponent forms such as "1E-05"
			// both give 0. The sign is dropped: -12.25 gives 0.25.
			if(str.IndexOf(".") == -1){
				return 0.0;
			}
			else{
				return Convert.ToDouble("0."+str.Split('.')[1], CultureInfo.InvariantCulture);
			}
		}

		/// <summary>
		/// Formats decimal degrees as DDDMMSS.SSSSS, with five truncated second decimals. For
		/// example, 12.5 gives ttmp 30 and ss 0, producing "0123000.00000". Only the degree field
		/// carries a sign, so -12.5 gives "-0123000.00000".
		/// </summary>
		public static string DD2DMS(double dd){

			double sign = 1.0;
			double dms_tol = 0.00001;

			if(dd < 0){
				dd *= -1.0;
				sign = -1.0;
			}

			double ttmp = 60.0 * (Fractional(dd));
			int degree = (int)(Math.Truncate(dd) * sign);

			double ss = 60.0 * ( Fractional(ttmp));
			int mm = (int)Math.Truncate(ttmp);

			// ss carries into mm once it passes 60 by more than dms_tol; mm, being an int, carries
			// into degree only from 61.
			if((ss-60.0) > dms_tol){
				ss -= 60.0;
				mm += 1;
			}

			if((mm-60) > dms_tol){
				mm -= 60;
				degree += 1;
			}

			return string.Format("{0}{1}{2}.{3}",
							  degree.ToString("D3"),
								mm.ToString("D2"),
								((int)Math.Truncate(ss)).ToString("D2"),
								((int)Math.Truncate(Fractional(ss) * 100000.0)).ToString("D5"));

		}

		/// <summary>
		/// The hemisphere letter is followed by two degree digits for N or S, or three for W or E,
		/// then two minute digits and the remaining seconds in invariant culture. The letter only
		/// chooses the field widths and never makes the result negative. For example,
		/// "N401530.12345" gives 40 + 15/60 + 30.12345/3600 ≈ 40.2583676.
		/// </summary>
		public static double DMS2DD(string dms){

			int minute = 0;
			double second = 0.0;

			// BB80LL's strings fit under this limit: 13 characters for latitude and 14 for
			// longitude.
			if(dms.Length > 17){
				throw new InvalidOperationException( "String into function dms_dd() too long\nMax length := Hdddmmss.12345678\nString      = " + dms);
			}

		  string deg_str, min_str, sec_str;

			if(dms[0] == 'N' || dms[0] == 'S'){
				deg_str = dms.Substring(1,2);
				min_str = dms.Substring(3,2);
				sec_str = dms.Substring(5, dms.Length-5);
			}
			else if(dms[0] == 'W' || dms[0] == 'E'){
				deg_str = dms.Substring(1,3);
				min_str = dms.Substring(4,2);
				sec_str = dms.Substring(6, dms.Length-6);
			}
			else{
				throw new InvalidOperationException("ERROR: string into dms1_rad() not beginning with N/S/W/E\n       String = " + dms);
			}

			int degree = Convert.ToInt32(deg_str);
			minute = Convert.ToInt32(min_str);
			second = Convert.ToDouble(sec_str, CultureInfo.InvariantCulture);

			return ( degree + minute / 60.0 + second / 3600.0 );
		}

		/// <summary>
		/// Reads one, two or three space-separated numbers as decimal degrees, degrees and minutes,
		/// or degrees, minutes and seconds, with any minus sign taken from the degree word. ilatlon
		/// 1 checks the value as a latitude and 2 wraps it as a longitude. -999 marks failure: any
		/// other word count gives it, and so does a latitude outside ±90.
		/// </summary>
		public static double Card2Value(string card, int ilatlon){
			double value, deg, min;
			double sign =1.0;

			Debug.Write("card = {0}", card);

			//get ride of leader and trailing spaces
			card = card.Trim();

			// Words must be separated by exactly one space: a doubled space in a short card makes
			// an empty word, which Convert rejects with a FormatException.
			string[] words = card.Split(' ');

			switch (words.Length)
			{
				case 1 :
					value = Convert.ToDouble(words[0]);
					break;
				case 2:
					// The two- and three-word forms parse each word as a float, so they keep only
					// single precision.
					deg = Convert.ToSingle(words[0]);
					min = Convert.ToSingle(words[1]);

					if( deg < 0){
						sign = -1;
						deg = Math.Abs(deg);
					}

					value = (min/60.0)+deg;
					value *= sign;
					break;
				case 3:
					deg = Convert.ToSingle(words[0]);
					min = Convert.ToSingle(words[1]);
					double sec = Convert.ToSingle(words[2]);

					if(deg < 0){
						sign = -1;
						deg = Math.Abs(deg);
					}

					// For example, "-75 30 36" gives deg 75 with sign -1, then ((36/60)+30)/60 +
					// 75 = 75.51, returned as -75.51.
					value = (((sec/60.0)+min)/60.0) + deg;
					value *= sign;
					break;
				default:
					value = -999.0;
					break;
			}

			// Magnitudes of 998 or more, -999 included, skip the range handling and are returned
			// unchanged.
			if(Math.Abs(value) < 998.0){
				if(ilatlon == 1){
					if(value < -90.0)
						value = -999.0;

					if( value > 90.0)
						value = -999.0;

				} else if (ilatlon == 2){
					 // Longitudes wrap into 0 to 360 with 360 kept: -75.51 becomes 284.49, 360
					 // stays 360 and 725 becomes 5.
					 while( value < 0.0 )
					 	value += 360.0;

					while( value > 360.0)
						value -= 360.0;

				} else {
					// Any other ilatlon only prints a message, and the value is still returned.
					Console.Write("\nError: in function c2v, ilatlon out of range = {0}\n", ilatlon);
				}
			}

			return value;
		}

		public static double ToRadians(double x) { return x * Constants.PI / 180.0; }

		public static double FromRadians(double x) { return x * 180.0 / Constants.PI; }

		public static double ToDecDeg(double deg, double min, double sec) {
			return deg + (min / 60.0) + (sec / 3600.0);
		}

		public static double MilesToMeters(double mi) { return mi * 1609.3472; }

		public static double MetersToMiles(double m) { return m / 1609.3472; }

		public static double MMToMeters(double mm) { return mm / 1000.0; }

		public static double CMToMeters(double cm) { return cm / 100.0; }

		/// <summary>
		/// Converts feet to meters through 39.37 inches per meter and 12 inches per foot, so 100
		/// gives about 30.48006.
		/// </summary>
		public static double SFTToMeters(double sFT) { return (sFT / 39.37) * 12.0; }

		public static double InToMeters(double inch) {
			return inch / 39.37;
		}

		/// <summary>
		/// Returns the mean of the sample values weighted by 1/d, where d is ComputeDist's chord in
		/// meters, floored at 0.001 so that a point on a sample cannot divide by zero. For example,
		/// values 10 at 100 m and 20 at 300 m get weights 0.01 and 0.00333, giving 12.5. An empty
		/// array leaves denominator at 0 and the result is NaN.
		/// </summary>
		public static double IDWInterpolate(double latdd, double londd, IDWPoint[] points)
		{
			var denominator = 0.0;   //double denominator
			var y = 0.0;
			var b=0.0;
			double d;
			for (int i = 0; i < points.Length; i++){
				d = ComputeDist(latdd, londd, points[i].Lat, points[i].Lon);
				if (d < 0.001)
					d = 0.001;
				b = 1 / Math.Pow(d, 1);
				denominator += b;
				y += points[i].Value * b;
			}
			y/=denominator;
			return y;
		}

		/// <summary>
		/// Solves for the second derivatives of a natural cubic spline through nn unit-spaced
		/// values YY, storing them in RR with both end entries at 0; QQ is scratch. A forward sweep
		/// eliminates the tridiagonal system and a backward sweep substitutes, so this must run
		/// before Spline reads RR. Each array needs at least nn elements.
		/// </summary>
		public static void InitSP(double[] YY, long nn, double[] RR, double[] QQ){
			long j;
			double h;

			QQ[0] = 0.0;
			RR[0] = 0.0;

			for (j=1; j < (nn-1); j++){
				h = QQ[j-1] / 2.0 + 2.0;
				QQ[j] = -0.5 / h;
				RR[j] = (3.0 * (YY[j+1]-2.0*YY[j]+YY[j-1]) - RR[j-1]/2.0) / h;
				Debug.Write("In initsp 1: RR[{0}] = {1}\n", j, RR[j]);
			}

			RR[nn-1] = 0.0;

			for(j = nn-2; j > 0; j--){
				RR[j] = QQ[j] * RR[j+1] + RR[j];
				Debug.Write("In initsp 2: RR[{0}] = {1}\n", j, RR[j]);
			}

		}

		/// <summary>
		/// Node k sits at X = k counting from 1, so YY[0] is at 1 and YY[nn-1] is at nn. For 1 ≤ X
		/// &lt; nn, m = (int)X picks the cubic segment from YY[m-1] to YY[m], and xx is the offset
		/// into it. Below 0 or from nn upward, a linear expression in X is used. Spline4 and
		/// Spline6 pass X in [2,3) and [3,4).
		/// </summary>
		public static double Spline(double X, double[] YY, long nn, double[] RR){
			int m;
			double a;

			if( X < 0.0){
				a = YY[0] + (X-2.0)*(YY[1]-YY[0]-RR[1]/6.0);
			}else if (X >= nn){
				a = YY[nn-1] + (X-nn-1.0)*(YY[nn-1]-YY[nn-2]
					+ RR[nn-2]/6.0);
			}else{
				m = (int)X;
				double xx = X - m;

				a=YY[m-1]+xx*(YY[m]-YY[m-1]-RR[m-1]/3.0-RR[m]/6.0
					+xx*(RR[m-1]/2.0+xx*(RR[m]-RR[m-1])/6.0));
			}

			return a;
		}

		/// <summary>
		/// Bicubic spline on a 4×4 block: rows irown-1 to irown+2 and columns icoln-1 to icoln+2
		/// must all exist in the grid. Each row is splined along longitude at yIndex into HC, then
		/// HC is splined along latitude at xIndex.
		/// </summary>
		public static double Spline4(double latdd, double londd, DatFile file)
		{
			GridHeader header = file.Header;
			double latMin = header.LatMin;
			double lonMin= header.LonMin;
			double latDelta = header.LatDelta;
			double lonDelta = header.LonDelta;
			int latRowNum = header.LatNum;
			int lonColNum = header.LonNum;
			int ikind = header.IKind;
			double maxLat = latMin + latDelta * (latRowNum-1);
			double maxLon = lonMin + lonDelta * (lonColNum-1);
			double[] YY = new double[4];
			double[] RR = new double[4];
			double[] QQ = new double[4];
			double[] HC = new double[4];
			float[] D = new float[4*4];

			Debug.Write(" In function spline4:\r\n" +
							"  latMin      = {0}\r\n" +
							"  lonMin      = {1}\r\n" +
							"  latDelta    = {2}\r\n" +
							"  lonDelta    = {3}\r\n" +
							"  latRowNum   = {4}\r\n" +
							"  lonColNum   = {5}\r\n" +
							"  ikind       = {6}\r\n" +
							"  latMax      = {7}\r\n" +
							"  lonMax      = {8}",
							latMin, lonMin, latDelta, lonDelta, latRowNum, lonColNum, ikind, maxLat, maxLon);

			double rowCounter = (latdd - latMin) / latDelta;
			double colCounter = (londd - lonMin) / lonDelta;

			long irown = (long)Math.Floor(rowCounter);
			long icoln = (long)Math.Floor(colCounter);

			double rowVal = latMin + latDelta * irown;  //Use the lat of upper-left 4x4 corner.
			double colVal = lonMin + lonDelta * icoln;  //Use the lon of upper-left 4x4 corner.

			// The +2 puts the cell's lower node, second of the four read, at Spline position 2.
			// For example, rowCounter 2.4 gives xIndex 2.4, so HC[1] (row 2) and HC[2] (row 3) are
			// blended at offset 0.4.
			double xIndex = rowCounter - irown + 2;  //determine the x ordinate relative to the center 2x2 cell
			double yIndex = colCounter - icoln + 2;  //determine the y ordinate relative to the center 2x2 cell




			Debug.Write("In function spline4:\r\n" +
							   "  row_counter =   {0}\r\n" +
							   "  col_counter =   {1}\r\n" +
							   "  irown       =   {2}\r\n" +
							   "  icoln       =   {3}\r\n" +
							   "  xx          =   {4}\r\n" +
							   "  yy          =   {5}\r\n" +
							   "  latdd       =   {6}\r\n" +
							   "  londd       =   {7}\r\n" +
							   "  irown_lat     = {8}\r\n" +
							   "                (Nlat) should be: irown_lat < latdd\r\n" +
							   "  icoln_lon     = {9}\r\n" +
							   "                (Elon) should be: icoln_lon < londd",
							   rowCounter, colCounter, irown, icoln, yIndex, xIndex, latdd, londd, rowVal, colVal);

			for (int i = -1; i < 3; i++){
				  long index = irown + i;
				  // A row's four values are consecutive in the file, so a single reader at the
				  // first column returns them in order; D is row-major as D[r*4+c].
				  long recordNdx = 44 + 4 * ( (index) * lonColNum +  (icoln - 1));

					//read the four node values one at a time
					using (BinaryReader r = file.GetBinaryReader((int)recordNdx, SeekOrigin.Begin)){
						D[(i+1)*4+0] = r.ReadSingle();
						D[(i+1)*4+1] = r.ReadSingle();
						D[(i+1)*4+2] = r.ReadSingle();
						D[(i+1)*4+3] = r.ReadSingle();
					}
			}

			// convert endianness
			if(header.IKind!=1){
                for (var i = 0; i < D.Length; i++)
                    D[i] = EdianFlip.FlipBytes(D[i]);
			}

			YY[0] = D[0]; YY[1] = D[1]; YY[2] = D[2]; YY[3] = D[3];
			// RR and QQ are shared by every row; each InitSP call rewrites RR just before its
			// Spline reads it, so this order must hold per row.
			InitSP(YY, 4, RR, QQ);
			HC[0] = Spline(yIndex, YY, 4, RR);

			Debug.Write("HC[0]  = {0}\n", HC[0]);

			YY[0] = D[4]; YY[1] = D[5]; YY[2] = D[6]; YY[3] = D[7];
			InitSP(YY, 4, RR, QQ);
			HC[1] = Spline(yIndex, YY, 4, RR);

			Debug.Write("HC[1]  = {0}\n", HC[1]);

			YY[0] = D[8]; YY[1] = D[9]; YY[2] = D[10]; YY[3] = D[11];
			InitSP(YY, 4, RR, QQ);
			HC[2] = Spline(yIndex, YY, 4, RR);

			Debug.Write("HC[2]  = {0}\n", HC[2]);

			YY[0] = D[12]; YY[1] = D[13]; YY[2] = D[14]; YY[3] = D[15];
			InitSP(YY, 4, RR, QQ);
			HC[3] = Spline(yIndex, YY, 4, RR);

			Debug.Write("HC[3]  = {0}\n", HC[3]);

			InitSP(HC, 4, RR, QQ);
			double interp = Spline(xIndex, HC, 4, RR);

			Debug.Write("interp = {0}\n", interp);

			return interp;

		}


		/// <summary>
		/// The same scheme on a 6×6 block: rows irown-2 to irown+3 and columns icoln-2 to icoln+3
		/// must all exist. The +3 offsets place the cell's lower node, third of six, at Spline
		/// position 3.
		/// </summary>
		public static double Spline6(double latdd, double londd, DatFile file)
		{
			float[] D = new float[6*6];
			double[] YY = new double[6];
			double[] RR = new double[6];
			double[] QQ = new double[6];
			double[] HC = new double[6];

			GridHeader header = file.Header;
			double latMin = header.LatMin;
			double lonMin = header.LonMin;
			double latDelta = header.LatDelta;
			double lonDelta = header.LonDelta;
			int latRowNum = header.LatNum;
			int lonColNum = header.LonNum;
			int ikind = header.IKind;
			double maxLat = latMin + latDelta * ( latRowNum - 1 );
            double maxLon = lonMin + lonDelta * ( lonColNum - 1 );

			Debug.Write(" In function spline4:\r\n" +
							"  latMin      = {0}\r\n" +
							"  lonMin      = {1}\r\n" +
							"  latDelta    = {2}\r\n" +
							"  lonDelta    = {3}\r\n" +
							"  latRowNum   = {4}\r\n" +
							"  lonColNum   = {5}\r\n" +
							"  ikind       = {6}\r\n" +
							"  latMax      = {7}\r\n" +
							"  lonMax      = {8}",
							latMin, lonMin, latDelta, lonDelta, latRowNum, lonColNum, ikind, maxLat, maxLon);

			double rowCounter = (latdd - latMin) / latDelta;
			double colCounter = (londd - lonMin) / lonDelta;

			long irown = (long)Math.Floor(rowCounter);
			long icoln = (long)Math.Floor(colCounter);

			double rowVal = latMin + latDelta * irown;  //Use the lat of upper-left 6x6 corner.
			double colVal = lonMin + lonDelta * icoln;  //Use the lon of upper-left 6x6 corner.

			double xIndex = rowCounter - irown + 3;  //determine the x ordinate relative to the center 2x2 cell
			double yIndex = colCounter - icoln + 3;  //determine the y ordinate relative to the center 2x2 cell

			Debug.Write("In function spline4:\r\n" +
							   "  row_counter =   {0}\r\n" +
							   "  col_counter =   {1}\r\n" +
							   "  irown       =   {2}\r\n" +
							   "  icoln       =   {3}\r\n" +
							   "  xx          =   {4}\r\n" +
							   "  yy          =   {5}\r\n" +
							   "  latdd       =   {6}\r\n" +
							   "  londd       =   {7}\r\n" +
							   "  irown_lat     = {8}\r\n" +
							   "                (Nlat) should be: irown_lat < latdd\r\n" +
							   "  icoln_lon     = {9}\r\n" +
							   "                (Elon) should be: icoln_lon < londd",
							   rowCounter, colCounter, irown, icoln, yIndex, xIndex, latdd, londd, rowVal, colVal);

			for (int row = 0; row < 6; row++){
				  long index = irown + row - 2;
				  long recordNdx = 44 + 4 * ((index) * lonColNum +  (icoln - 2));

					//read the six node values one at a time
					using (BinaryReader r = file.GetBinaryReader((int)recordNdx, SeekOrigin.Begin)){
						D[row*6+0] = r.ReadSingle();
						D[row*6+1] = r.ReadSingle();
						D[row*6+2] = r.ReadSingle();
						D[row*6+3] = r.ReadSingle();
						D[row*6+4] = r.ReadSingle();
						D[row*6+5] = r.ReadSingle();
					}
			}

			// convert endianness
			if(file.Header.IKind!=1){
                for (var i = 0; i < D.Length; i++)
                    D[i] = EdianFlip.FlipBytes(D[i]);
			}

			Debug.Write("\n");
			// Each debug row starts with its row number, and the rule falls between rows irown and
			// irown+1, the lower and upper sides of the cell.
			Debug.Write("Grid data view (north is down, east to the right, zero offset numbering)  \n");
			Debug.Write("{0}  {1}  {2}  {3} | {4}  {5}  {6}\n",
							irown-2, D[0], D[1], D[2], D[3], D[4], D[5]);
			Debug.Write("{0}  {1}  {2}  {3} | {4}  {5}  {6}\n",
							irown-1, D[6], D[7], D[8], D[9], D[10], D[11]);
			Debug.Write("{0}  {1}  {2}  {3} | {4}  {5}  {6}\n",
							irown, D[12], D[13], D[14], D[15], D[16], D[17]);
			Debug.Write( " ------------------------------------------------------------------------\n");
			Debug.Write("{0}  {1}  {2}  {3} | {4}  {5}  {6}\n",
							irown+1, D[18], D[19], D[20], D[21], D[22], D[23]);
			Debug.Write("{0}  {1}  {2}  {3} | {4}  {5}  {6}\n",
							irown+2, D[24], D[25], D[26], D[27], D[28], D[29]);
			Debug.Write("{0}  {1}  {2}  {3} | {4}  {5}  {6}\n",
							irown+3, D[30], D[31], D[32], D[33], D[34], D[35]);
			Debug.Write("{0}         {1}         {2}          {3}         {4}         {5}\n", icoln-2, icoln-1, icoln, icoln+1, icoln+2, icoln+3);
			Debug.Write("\n");

			// Each row's six floats are widened to double before splining.
			YY = D.Take(6).Select(v => (double)v).ToArray();
			InitSP(YY, 6, RR, QQ);
			HC[0] = Spline(yIndex, YY, 6, RR);

			Debug.Write("HC[0]  = {0}\n", HC[0]);

			YY = D.Skip(6).Take(6).Select(v => (double)v).ToArray();
			InitSP(YY, 6, RR, QQ);
			HC[1] = Spline(yIndex, YY, 6, RR);

			Debug.Write("HC[1]  = {0}\n", HC[1]);

			YY = D.Skip(12).Take(6).Select(v => (double)v).ToArray();
			InitSP(YY, 6, RR, QQ);
			HC[2] = Spline(yIndex, YY, 6, RR);

			Debug.Write("HC[2]  = {0}\n", HC[2]);

			YY = D.Skip(18).Take(6).Select(v => (double)v).ToArray();
			InitSP(YY, 6, RR, QQ);
			HC[3] = Spline(yIndex, YY, 6, RR);

			Debug.Write("HC[3]  = {0}\n", HC[3]);

			YY = D.Skip(24).Take(6).Select(v => (double)v).ToArray();
			InitSP(YY, 6, RR, QQ);
			HC[4] = Spline(yIndex, YY, 6, RR);

			Debug.Write("HC[4]  = {0}\n", HC[4]);

			YY = D.Skip(30).Take(6).Select(v => (double)v).ToArray();
			InitSP(YY, 6, RR, QQ);
			HC[5] = Spline(yIndex, YY, 6, RR);

			Debug.Write("HC[5]  = {0}\n", HC[5]);

			InitSP(HC, 6, RR, QQ);
			double interp = Spline(xIndex, HC, 6, RR);

			Debug.Write("interp = {0}\n", interp);

			return interp;

		}

		/// <summary>
		/// Produces fixed-point text with precision decimals in invariant culture, padded with
		/// spaces to width on the left by default or on the right. Text at or beyond width is
		/// returned whole and never cut. For example, 3.14159.Format(8, 2) gives "    3.14".
		/// </summary>
		public static string Format(this double d, int width, int precision, bool padLeft = true) {

			string df = d.ToString("F" + precision.ToString(), CultureInfo.InvariantCulture);

			if(df.Length >= width)
				return df;

			string padding = new string(' ', (width - df.Length));

			if(padLeft)
				return padding + df;

			return df + padding;
		}

		/// <summary>
		/// The int form pads the same way, with its digits from ToString() in the current culture.
		/// </summary>
		public static string Format(this int i, int width, bool padLeft = true) {

			string df = i.ToString();

			if(df.Length >= width)
				return df;

			string padding = new string(' ', (width - df.Length));

			if(padLeft)
				return padding + df;

			return df + padding;
		}
	}
}
