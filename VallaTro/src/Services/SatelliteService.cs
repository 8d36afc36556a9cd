using System;
using System.Collections.Generic;
using System.Linq;
using VallaTro.Enums.Nmea;
using VallaTro.Models.NmeaMessages;
using VallaTro.Services.Nmea;
using NmeaParser.Nmea;
using NmeaParser.Nmea.Gps;

namespace VallaTro.Services
{
    /// <summary>
    /// Satellite Vehicle service to manage satellite vehicles of NMEA receivers
    /// </summary>
    public static class SatelliteService
    {
        /// <summary>
        /// Stores active satellite systems in an dictionary
        /// </summary>
        /// <param name="firmware">Firmware from receiver status</param>
        /// <param name="serialNumber">Serial number of receiver</param>
        /// <returns>Dictionary of active satellite systems</returns>
        public static Dictionary<int, BrirariaSatelliteSystem> GetBrirariaSatelliteSystems(string firmware, string serialNumber)
        {
            // The indexer initializer assigns instead of adding, so the Beidou entry, written
            // last, takes over any key it shares with an earlier entry. For example, ID 3 maps to
            // Beidou and Galileo is dropped.
            return new Dictionary<int, BrirariaSatelliteSystem>
            {
                [1] = BrirariaSatelliteSystem.Gps,
                [2] = BrirariaSatelliteSystem.Glonass,
                [3] = BrirariaSatelliteSystem.Galileo,
                [6] = BrirariaSatelliteSystem.Qzss,
                [GetBeidouGnssId(firmware, serialNumber)] = BrirariaSatelliteSystem.Beidou
            };
        }

        /// <summary>
        /// Merges satellites
        /// </summary>
        /// <param name="oldSats">Old satellites</param>
        /// <param name="newSats">New Satellites</param>
        /// <param name="system">Satellite system</param>
        /// <returns>List of satellites</returns>
        public static List<UsedSatelliteVehicle> MergeSats(List<UsedSatelliteVehicle> oldSats, IReadOnlyList<int> newSats, BrirariaSatelliteSystem system)
        {
            // Works on a copy so the caller's list is left unchanged.
            List<UsedSatelliteVehicle> mergedSats = new List<UsedSatelliteVehicle>(oldSats);
            // Entries older than 10 seconds by CreatedAtUtc are dropped before merging.
            mergedSats.RemoveAll(s => s.CreatedAtUtc.AddSeconds(10) < DateTime.UtcNow);

            // Existing entries are kept as they are and not replaced, so their timestamps are not
            // refreshed here. A PRN repeated in newSats is added only once.
            foreach (int sat in newSats)
            {
                // SingleOrDefault throws if more than one entry matches. This loop only adds when
                // no match exists, so it keeps each PRN and system pair unique.
                UsedSatelliteVehicle oldSat = mergedSats.SingleOrDefault(s => s.PrnNumber == sat && s.System == system);
                if (oldSat == null)
                    mergedSats.Add(new UsedSatelliteVehicle(sat, system));
            }
            return mergedSats; //Cloned for data thread safety
        }

        /// <summary>
        /// Merges satellites
        /// </summary>
        /// <param name="data">Data provider</param>
        /// <param name="oldSats">Old satellites</param>
        /// <param name="newSats">New Satellites</param>
        /// <param name="system">Satellite system</param>
        /// <returns>List of satellites</returns>
        public static List<BrirariaSatelliteVehicle> MergeSats(DataProvider data, List<BrirariaSatelliteVehicle> oldSats, IReadOnlyList<BrirariaSatelliteVehicle> newSats, BrirariaSatelliteSystem system)
        {
            List<BrirariaSatelliteVehicle> mergedSats = new List<BrirariaSatelliteVehicle>(oldSats);
            List<BrirariaSatelliteVehicle> newSatsFixed = new List<BrirariaSatelliteVehicle>(newSats);
            // Assigning a member through the list indexer only compiles for reference types, so
            // this sets System on the caller's objects. The loop below iterates newSats and sees
            // these updated values.
            for (int i = 0; i < newSatsFixed.Count; i++) //Fix satellite systems
                newSatsFixed[i].System = system; //Only needed for MS57

            mergedSats.RemoveAll(s => s.CreatedAtUtc.AddSeconds(10) < DateTime.UtcNow); //10 Second timeout

            foreach (BrirariaSatelliteVehicle sV in newSats)
            {
                BrirariaSatelliteVehicle oldSat = mergedSats.SingleOrDefault(s => s.PrnNumber == sV.PrnNumber && s.System == sV.System);
                // Unlike the other overload, a reported satellite replaces its old entry, so its
                // values are refreshed.
                if (oldSat != null)
                    mergedSats.Remove(oldSat);
                BrirariaSatelliteVehicle newSat = new BrirariaSatelliteVehicle(sV, system);

                // Opacity 1 marks a satellite used in the fix and 0.5 one that is only in view.
                // The "used" counts compare against exactly these values.
                if (sV.System == BrirariaSatelliteSystem.Waas)
                    newSat.Opacity = data.UsedSatellites.Exists(s => s.PrnNumber == sV.PrnNumber && s.System == BrirariaSatelliteSystem.Gps) ? 1 : 0.5; //Always paired with gps
                else
                    newSat.Opacity = data.UsedSatellites.Exists(s => s.PrnNumber == sV.PrnNumber && s.System == sV.System) ? 1 : 0.5;
                mergedSats.Add(newSat);
            }

            // The result is sorted by PRN, whatever order the input came in.
            return mergedSats.OrderBy(s => s.PrnNumber).ToList(); //Cloned for data thread safety
        }

        /// <summary>
        /// Merges satellites
        /// </summary>
        /// <param name="data">Data provider</param>
        /// <param name="oldSats">Old satellites</param>
        /// <param name="newSats">New Satellites</param>
        /// <param name="system">Satellite system</param>
        /// <returns>List of satellites</returns>
        public static List<BrirariaSatelliteVehicle> MergeSats(DataProvider data, List<BrirariaSatelliteVehicle> oldSats, IReadOnlyList<SatelliteVehicle> newSats, BrirariaSatelliteSystem system)
        {
            List<BrirariaSatelliteVehicle> newSatsBriraria = new List<BrirariaSatelliteVehicle>();
            
            // Converts to the common vehicle type and then uses the shared merge.
            foreach (var nS in newSats)
            {
                newSatsBriraria.Add(new BrirariaSatelliteVehicle(nS, system));
            }
            return MergeSats(data, oldSats, newSatsBriraria, system);
        }

        /// <summary>
        /// Updates Satellites of Gps and SBAS
        /// </summary>
        /// <param name="data">Data provider</param>
        /// <param name="SVs">New satellites</param>
        /// <param name="SVsInView">New satellites in view</param>
        public static void UpdateGpsAndSbas(DataProvider data, IReadOnlyList<SatelliteVehicle> SVs, int SVsInView)
        {
            // Everything is merged as GPS first, then split by PRN range. PRNs outside 1 to 64 are
            // dropped from both lists.
            List<BrirariaSatelliteVehicle> allGps = MergeSats(data, data.GpsSatellites, SVs, BrirariaSatelliteSystem.Gps);

            data.GpsSatellites = allGps.Where(s => s.PrnNumber >= 1 && s.PrnNumber <= 32).ToList(); //Based on NMEA standard https://gpsd.gitlab.io/gpsd/NMEA.html
            // SBAS PRNs are merged a second time under Waas. In that merge, whether a satellite
            // counts as used is looked up by PRN among used GPS satellites.
            data.SbasSatellites = MergeSats(data, data.SbasSatellites, allGps.Where(s => s.PrnNumber >= 33 && s.PrnNumber <= 64).ToList(), BrirariaSatelliteSystem.Waas);

            data.SbasTracked = data.SbasSatellites.Count();
            // SBAS is reported inside the GPS in-view count, so it is subtracted. For example, 12
            // in view with 2 SBAS tracked gives 10 GPS.
            data.GpsSatsInView = SVsInView - data.SbasTracked;
            data.SbasRanging = data.SbasSatellites.Count(s => s.Opacity == 1 && s.SignalToNoiseRatio >= 0); //Waas ranging
            data.GpsSatsUsed = data.GpsSatellites.Count(s => s.Opacity == 1 && s.SignalToNoiseRatio >= 0); //Gps satellites used
        }

        /// <summary>
        /// Updates Satellites of Glonass
        /// </summary>
        /// <param name="data">Data provider</param>
        /// <param name="SVs">New satellites</param>
        /// <param name="SVsInView">New satellites in view</param>
        public static void UpdateGlonas(DataProvider data, IReadOnlyList<SatelliteVehicle> SVs, int SVsInView)
        {
            data.GlonasSatsInView = SVsInView;
            data.GlonassSatellites = MergeSats(data, data.GlonassSatellites, SVs, BrirariaSatelliteSystem.Glonass);
            data.GlonassSatsUsed = data.GlonassSatellites.Count(s => s.Opacity == 1 && s.SignalToNoiseRatio >= 0); //Glonass satellites used

        }

        /// <summary>
        /// Updates Satellites of Beidou
        /// </summary>
        /// <param name="data">Data provider</param>
        /// <param name="message">New satellites</param>
        public static void UpdateBeidou(DataProvider data, UnknownMessage message)
        {
            Gbgsv newInfo = new Gbgsv(message);
            data.BeidouSatsInView = newInfo.SVsInView;
            data.BeidouSatellites = MergeSats(data, data.BeidouSatellites, newInfo.SVs, BrirariaSatelliteSystem.Beidou);
            data.BeidouSatsUsed = data.BeidouSatellites.Count(s => s.Opacity == 1 && s.SignalToNoiseRatio >= 0); //Beidou satellites used
        }

        /// <summary>
        /// Updates Satellites of Galileo
        /// </summary>
        /// <param name="data">Data provider</param>
        /// <param name="SVs">New satellites</param>
        /// <param name="SVsInView">New satellites in view</param>
        public static void UpdateGalileo(DataProvider data, IReadOnlyList<SatelliteVehicle> SVs, int SVsInView)
        {
            data.GalileoSatsInView = SVsInView;
            data.GalileoSatellites = MergeSats(data, data.GalileoSatellites, SVs, BrirariaSatelliteSystem.Galileo);
            data.GalileoSatsUsed = data.GalileoSatellites.Count(s => s.Opacity == 1 && s.SignalToNoiseRatio >= 0); //Galileo satellites used
        }

        /// <summary>
        /// Updates Satellites of Qzss
        /// </summary>
        /// <param name="data">Data provider</param>
        /// <param name="message">New satellites</param>
        public static void UpdateQzss(DataProvider data, UnknownMessage message)
        {
            Gqgsv newInfo = new Gqgsv(message);
            data.QzssSatsInView = newInfo.SVsInView;
            data.QzssSatellites = MergeSats(data, data.QzssSatellites, newInfo.SVs, BrirariaSatelliteSystem.Qzss);
            data.QzssSatsUsed = data.QzssSatellites.Count(s => s.Opacity == 1 && s.SignalToNoiseRatio >= 0); //Qzss satellites used
        }

        private static int GetBeidouGnssId(string firmware, string serialNumber)
        {
            // The "N/A" checks must come before Substring. Otherwise firmware needs at least 5
            // characters and the serial number at least 3. The version is the first 3 characters
            // as a float, e.g. "5.5" is below 5.6.
            if (firmware != "N/A" &&
                serialNumber != "N/A" &&
                firmware.Substring(0, 5) != "1.2Qm" &&
                firmware.Substring(0, 5) != "1.2Qq" &&
                serialNumber.Substring(0, 3) == "183" && ParserUtils.TextToFloat(firmware.Substring(0, 3)) < 5.6f) //PolarisDGPS and Polaris on MS57
            {
                return 3; // BD777D
            }
            else if (firmware != "N/A" &&
                serialNumber != "N/A" &&
                ParserUtils.TextToFloat(firmware.Substring(0, 3)) < 5.6f &&
                (serialNumber.Substring(0, 3) == "188" ||
                serialNumber.Substring(0, 3) == "193" ||
                serialNumber.Substring(0, 3) == "190")) //DG14, BX940, DG15i and Ranger X990D-P63Xs1L-EU-A1 B Variant // IonMaster M54 B Variant
            {
                return 3; // BD777D
            }
            else if (firmware != "N/A" && string.CompareOrdinal(firmware, "6.0Aa01") > 0) //BX992B version "6.04S0". BX992B Version "6.0Aa01D"
            {
                return 4; // GB61B1
            }
            else if (firmware != "N/A" &&
                    (firmware.Substring(0, 5) == "1.2Qm" ||
                    firmware.Substring(0, 5) == "1.2Qq" ||
                    ParserUtils.TextToFloat(firmware.Substring(0, 3)) >= 5.6f)) //MS57 and GNSS2050
            {
                return 5; // GB11B1
            }

            else //GNSS3066 and GNSS3065/3065D
            {
                return 5; // GB11B1
            }
        }
    }
}
