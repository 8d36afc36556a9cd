/*
 * Reads station records from fixed-column text into Dataset objects and writes each one back out
 * with a geoid height, either as a line in a stream or as a small table on the console. Read hands
 * each line to ReadRecord, which splits off the station text and turns the numbers into signed
 * decimal-degree Lat and Lon. A record with fewer than two numbers, or read with a format other
 * than FF1 or FF2, gets -999 in both. Write turns those values back into degrees, minutes and
 * seconds, swaps -999 for placeholders, and picks its columns from the Format value and imodel.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.IO;

namespace Briraria.Orthometric
{
    /// <summary>
    /// One station: its text, its position in decimal degrees, and a flag for how Write prints the
    /// longitude.
    /// </summary>
    public class Dataset
    {
        /// <summary>
        /// Read fills this with the first 40 columns in FF1, or with everything after column 32 in
        /// FF2.
        /// </summary>
        public string Text;
        public double Lon;
        public double Lat;
        /// <summary>
        /// When false, Write prints 360 minus Lon instead of Lon.
        /// </summary>
        public bool PosEast;

        /// <summary>
        /// Writes one record to stream, or to the console when stream is null; stddev and distance
        /// of -999 print as unavailable.
        /// </summary>
        public void Write(Format format, FileStream stream, double geoidHt, int imodel, double stddev, double distance)
        {
            Debug.Write("In WriteFF1  lat = {0}  vec_data.lon = {1}\n", Lat, Lon);

            int LatDeg, LatMin, LonDeg, LonMin;
            double LatSec, LonSec;

            // A record ReadRecord could not parse prints as 99 99 99.99999 in both coordinates.
            if (Lat == -999 || Lon == -999)
            {
                LatDeg = 99;
                LatMin = 99;
                LatSec = 99.99999;
                LonDeg = 99;
                LonMin = 99;
                LonSec = 99.99999;
            }
            else
            {
                string lat_dms = Utilities.DD2DMS(Lat);
                // For example, Lon 254.75 with PosEast false is converted as 105.25.
                string lon_dms = Utilities.DD2DMS(PosEast ? Lon : (360 - Lon));
                Debug.Write("In WriteFF1 lat_dms = {0}  lon_dms = {1}\n", lat_dms, lon_dms);
                // The slices assume DD2DMS returns degrees in columns 0-2, minutes in 3-4 and
                // seconds in 5-12; a negative angle's degrees take a fourth column for the sign.
                string ilat_deg = lat_dms.Substring(0, lat_dms.Length - 10);
                string ilat_min = lat_dms.Substring(lat_dms.Length - 10, 2);
                string ilat_sec = lat_dms.Substring(lat_dms.Length - 8, 8);
                string ilon_deg = lon_dms.Substring(0, lon_dms.Length - 10);
                string ilon_min = lon_dms.Substring(lon_dms.Length - 10, 2);
                string ilon_sec = lon_dms.Substring(lon_dms.Length - 8, 8);
                LatDeg = Convert.ToInt32(ilat_deg);
                LatMin = Convert.ToInt32(ilat_min);
                LatSec = Convert.ToSingle(ilat_sec, CultureInfo.InvariantCulture);
                LonDeg = Convert.ToInt32(ilon_deg);
                LonMin = Convert.ToInt32(ilon_min);
                LonSec = Convert.ToSingle(ilon_sec, CultureInfo.InvariantCulture);

                //handle rounded seconds to 60 seconds
                if (LatSec + 0.000001 >= 60)
                {
                    LatSec -= 60;
                    LatMin++;
                }
                // Runs after the seconds carry so that it can cascade: 40 59 60.00000 becomes 40
                // 60 0 and then 41 00 0.
                if (LatMin >= 60)
                {
                    LatMin -= 60;
                    LatDeg++;
                }

                if (LonSec + 0.000001 >= 60)
                {
                    LonSec -= 60;
                    LonMin++;
                }
                if (LonMin >= 60)
                {
                    LonMin -= 60;
                    LonDeg++;
                }

            }

            // " UNAVAIL" fills the column when a value is marked -999.
            string sddlen = "";
            string distlen = "";
            if (stddev == -999)
                sddlen = " UNAVAIL";
            else
                sddlen = Utilities.Format(stddev, 8, 4, true);

            if (distance == -999)
                distlen = " UNAVAIL";
            else
                distlen = Utilities.Format(distance, 8, 3, true);

            // A null stream selects console output.
            if (stream != null)
            {
                string outbuf = "";
                if (format == Format.FF2)
                {
                    outbuf = Utilities.Format(LatDeg, 3, true) + " " + Utilities.Format(LatMin, 2, true) + " " + Utilities.Format(LatSec, 8, 5, true) + " ";
                    outbuf = outbuf + Utilities.Format(LonDeg, 3, true) + " " + Utilities.Format(LonMin, 2, true) + " " + Utilities.Format(LonSec, 8, 5, true) + " ";

                    // The stddev column appears only for models 12 and 13; the station text comes
                    // last in FF2.
                    if (imodel == 12 || imodel == 13)
                        outbuf = outbuf + Utilities.Format(geoidHt, 8, 3, true) + " " + sddlen + " " + Text + "\n";
                    else
                        outbuf = outbuf + Utilities.Format(geoidHt, 8, 3, true) + " " + Text + "\n";
                }
                else
                {
                    // Text is laid over 40 spaces so that the numbers start at column 41; Text
                    // longer than 40 characters makes Substring throw ArgumentOutOfRangeException.
                    outbuf = new String(' ', 40);
                    outbuf = Text + outbuf.Substring(Text.Length);
                    outbuf = outbuf + Utilities.Format(LatDeg, 3, true) + " " + Utilities.Format(LatMin, 2, true) + " " + Utilities.Format(LatSec, 8, 5, true) + " ";
                    outbuf = outbuf + Utilities.Format(LonDeg, 3, true) + " " + Utilities.Format(LonMin, 2, true) + " " + Utilities.Format(LonSec, 8, 5, true) + " ";

                    outbuf = outbuf + Utilities.Format(geoidHt, 8, 3, true);
                    // FF1 adds stddev only for models 12 and 13, FF1WSD always adds both stddev
                    // and distance, and any other format ends after the geoid height.
                    if (format == Format.FF1 && (imodel == 12 || imodel == 13))
                        outbuf = outbuf + " " + sddlen + "\n";
                    else if (format == Format.FF1WSD)
                        outbuf = outbuf + " " + sddlen + " " + distlen + "\n";
                    else
                        outbuf = outbuf + "\n";
                }

                // Encoding.ASCII writes any non-ASCII character in Text as '?'.
                byte[] outdata = Encoding.ASCII.GetBytes(outbuf);
                stream.Write(outdata, 0, outdata.Length);
            }
            else
            {
                // On the console, only FF4 and FF4WSD print anything; the result line ends without
                // a newline.
                if (format == Format.FF4 || format == Format.FF4WSD)
                {
                    string emptystr40 = new String(' ', 40);
                    string emptystr25 = new String(' ', 25);
                    Console.Write("\nYour Result: \n");
                    Console.Write("{0} latitude        longitude       N         stddev\n", emptystr40);
                    if (format == Format.FF4WSD) //This has distance
                    {
                        Console.Write("Station Name {0}  ddd mm ss.sssss ddd mm ss.sssss  meters    meters       km\n", emptystr25);
                        Console.Write(
                            "{0}{1} {2} {3} {4} {5} {6} {7} {8} {9}",
                            Text + emptystr40.Substring(Text.Length),
                            Utilities.Format(LatDeg, 3, true),
                            Utilities.Format(LatMin, 2, true),
                            Utilities.Format(LatSec, 8, 5, true),
                            Utilities.Format(LonDeg, 3, true), Utilities.Format(LonMin, 2, true), Utilities.Format(LonSec, 8, 5, true),
                            Utilities.Format(geoidHt, 8, 3, true), sddlen, distlen);
                    }

                    if (format == Format.FF4) //This doesn't have distance
                    {
                        // As in the file output, only models 12 and 13 get the stddev column.
                        if (imodel == 12 || imodel == 13)
                        {
                            Console.Write("Station Name {0}  ddd mm ss.sssss ddd mm ss.sssss  meters    meters\n", emptystr25);
                            Console.Write(
                                "{0}{1} {2} {3} {4} {5} {6} {7} {8}",
                                Text + emptystr40.Substring(Text.Length),
                                Utilities.Format(LatDeg, 3, true),
                                Utilities.Format(LatMin, 2, true),
                                Utilities.Format(LatSec, 8, 5, true),
                                Utilities.Format(LonDeg, 3, true), Utilities.Format(LonMin, 2, true), Utilities.Format(LonSec, 8, 5, true),
                                Utilities.Format(geoidHt, 8, 3, true), sddlen);
                        }
                        else
                        {
                            Console.Write("Station Name {0}  ddd mm ss.sssss ddd mm ss.sssss  meters\n", emptystr25);
                            Console.Write(
                                "{0}{1} {2} {3} {4} {5} {6} {7}",
                                Text + emptystr40.Substring(Text.Length),
                                Utilities.Format(LatDeg, 3, true),
                                Utilities.Format(LatMin, 2, true),
                                Utilities.Format(LatSec, 8, 5, true),
                                Utilities.Format(LonDeg, 3, true), Utilities.Format(LonMin, 2, true), Utilities.Format(LonSec, 8, 5, true),
                                Utilities.Format(geoidHt, 8, 3, true));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Parses every line of the file at path with ReadRecord and returns the records in file
        /// order.
        /// </summary>
        public static List<Dataset> Read(string path, Format format)
        {
            using (StreamReader sr = new StreamReader(path))
            {
                List<Dataset> obs_stations = new List<Dataset>();

                while (!sr.EndOfStream)
                {
                    string card = sr.ReadLine();
                    // A line shorter than five characters ends the read, so any later lines are
                    // ignored.
                    if (card.Length < 5)
                        break;

                    // Only the end is trimmed, and a short line is padded to its numbers' columns.
                    Dataset vec_data = Dataset.ReadRecord(card.TrimEnd().PadRight(format == Format.FF1 ? 40 : 32), format);

                    obs_stations.Add(vec_data);
                }
                return obs_stations;
            }
        }

        public static Dataset ReadRecord(string card, Format format)
        {
            Dataset vec_data = new Dataset();

            // Stays empty for formats other than FF1 and FF2, which sends the record to the -999
            // branch.
            double[] dval = new double[0];

            if (format == Format.FF1)
            {
                vec_data.Text = card.Substring(0, 40);
                dval = card.Substring(40).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(n => Convert.ToDouble(n, CultureInfo.InvariantCulture)).ToArray();
            }


            if (format == Format.FF2)
            {
                vec_data.Text = card.Substring(32);
                dval = card.Substring(0, 32).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(n => Convert.ToDouble(n, CultureInfo.InvariantCulture)).ToArray();
            }

            // The first half of the numbers is latitude and the second half longitude: two numbers
            // are degrees, four are degrees and minutes, and six are degrees, minutes and seconds.
            int j = dval.Length / 2;
            double sign_lat = 1;
            if (dval.Length >= 2)
            {
                // A minus sign on the degrees makes the whole latitude or longitude negative.
                if (card.Substring(format == Format.FF1 ? 40 : 0).TrimStart().StartsWith("-"))
                {
                    // The sign is taken from the text because "-0" parses as negative zero; "-0
                    // 30" thus gives -0.5, where adding minutes to the value would give +0.5.
                    sign_lat = -1;
                    dval[0] = dval[0] * -1;
                }
                double lat_deg = dval[0];
                double lat_min = dval.Length > 2 ? dval[1] : 0;
                double lat_sec = dval.Length > 4 ? dval[2] : 0;

                // With six numbers, j is 3, so longitude reads dval[3], dval[4] and dval[5].
                double lon_deg = dval[j];
                double lon_min = dval.Length > 2 ? dval[j + 1] : 0;
                double lon_sec = dval.Length > 4 ? dval[j + 2] : 0;

                // For example, 40 30 0 gives (0/60 + 30)/60 + 40 = 40.5.
                vec_data.Lat = (lat_sec / 60.0 + lat_min) / 60.0 + lat_deg;
                vec_data.Lat *= sign_lat;
                vec_data.Lon = (lon_sec / 60.0 + lon_min) / 60.0 + Math.Abs(lon_deg);
                // The longitude sign comes from the text of token j: 105 15 0 written with "-105"
                // gives -105.25.
                if (card.Substring(format == Format.FF1 ? 40 : 0).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)[j].StartsWith("-"))
                    vec_data.Lon *= -1;
            }
            else
            {
                // The -999 marker is what Write tests for to print placeholders.
                vec_data.Lat = -999;
                vec_data.Lon = -999;
            }
            Debug.Write("In Read: {0}:{1}\n", vec_data.Lat, vec_data.Lon);

            return vec_data;
        }
    }
}
