/*
 * Keeps a local store of geoid grid files under a VallaTro folder in the user's Personal folder,
 * driven by three tables keyed by the same model name: the download base URL, the file names, and
 * the subfolder. MakeDataPath builds the root and every subfolder. Download calls MakeDataPath and
 * then fetches each listed file into the model's subfolder. Delete removes those files again, and
 * DoesModelExist reports whether all of them are present. A model name must appear in all three
 * tables, because Download, Delete and GetFolderPath index them directly and throw on a missing
 * key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Net;

namespace Briraria.Orthometric
{
    public class BRIRARIAFiles
    {
        /// <summary>
        /// Computed once, when the class is first used; every path below is this root joined with a
        /// relative folder from _orthoFolders.
        /// </summary>
        private static readonly string _filesFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\VallaTro\";

        /// <summary>
        /// Base URL per model. Download appends a file name by plain string concatenation, so each
        /// value must end in '/'. Several models share one URL, such as the three Iceland entries
        /// or the Guadeloupe ones, and differ only in the files listed in _orthoFiles.
        /// </summary>
        internal static readonly Dictionary<string, string> _orthoPath = new Dictionary<string, string>()
        {
            { "CGG2013a / CGVD2013 (NAD83 CSRS)", @"https://geoid-downloads.example/VallaTro/Orthometric/Canada/CGG2013a-NAD83_CSRS/"},
            { "CGG2013a / CGVD2013 (ITRF 2008)", @"https://geoid-downloads.example/VallaTro/Orthometric/Canada/CGG2013a-ITRF_2008/"},
            { "HTv2.0 / CGVD28 (NAD83 CSRS)", @"https://geoid-downloads.example/VallaTro/Orthometric/Canada/HTv2.0/"},
            { "HTMVBC00 / CGVD28 (NAD83 CSRS)", @"http://www.geoid-downloads.example/VallaTro/Orthometric/Canada/HTMVBC00/"},
            { "GEOID12B / NAVD88 (NAD83 2011/PA11/MA11)", @"https://geoid-downloads.example/VallaTro/Orthometric/UnitedStates/GEOID12B/"},
            { "GEOID18 / NAVD88 (NAD83 2011)", @"https://geoid-downloads.example/VallaTro/Orthometric/UnitedStates/GEOID18/"},
            { "AUSGeoid09 / AHD71 (GDA94)", @"https://www.geoid-downloads.example/VallaTro/Orthometric/Australia/AUSGeoid09/"},
            { "AUSGeoid2020 / AHD71 (GDA2020)", @"https://www.geoid-downloads.example/VallaTro/Orthometric/Australia/AUSGeoid2020/"},
            { "SWEN17 / RH 2000 (SWEREF 99)", @"https://geoid-downloads.example/VallaTro/Orthometric/Sweden/SWEN17-RH2000/"},
            { "MAPGEO2015 / DVB-I (SIRGAS 2000)", @"https://geoid-downloads.example/VallaTro/Orthometric/Brazil/MAPGEO2015/"},
            { "IceGeoid2011 / ISH2004 (ISN93)", @"https://geoid-downloads.example/VallaTro/Orthometric/Iceland/ICEGEOID2011/"},
            { "IceGeoid2011 / ISH2004 (ISN2004)", @"https://geoid-downloads.example/VallaTro/Orthometric/Iceland/ICEGEOID2011/"},
            { "IceGeoid2011 / ISH2004 (ISN2016)", @"https://geoid-downloads.example/VallaTro/Orthometric/Iceland/ICEGEOID2011/"},
            { "GCG2016 / DHHN2016 (ETRS89-DREF91)", @"http://www.geoid-downloads.example/VallaTro/Orthometric/Germany/GCG2016/"},

            { "RAC09_Corse / NGF-IGN78 (RGF93)", @"https://www.geoid-downloads.example/VallaTro/Orthometric/France/Continentale/"},
            { "RAF09 / NGF-IGN69 (RGF93)", @"https://www.geoid-downloads.example/VallaTro/Orthometric/France/Continentale/"},
            { "RAF20 / NGF-IGN69 (RGF93 v2b)", @"https://www.geoid-downloads.example/VallaTro/Orthometric/France/Continentale/"},

            { "RAGTBT2016 / GUAD88 (RGAF09)", @"https://www.geoid-downloads.example/VallaTro/Orthometric/France/Guadeloupe/"},
            { "RAGTBT2016 / IGN1988 (WGS84)", @"https://www.geoid-downloads.example/VallaTro/Orthometric/France/Guadeloupe/"},

            { "RALD2016 / GUAD2008LD (RGAF09)", @"https://www.geoid-downloads.example/VallaTro/Orthometric/France/Guadeloupe/"},
            { "RALD2016 / IGN1992LD (WGS84)", @"https://www.geoid-downloads.example/VallaTro/Orthometric/France/Guadeloupe/"},

            { "RALS2016 / GUAD88LS (RGAF09)", @"https://www.geoid-downloads.example/VallaTro/Orthometric/France/Guadeloupe/"},
            { "RALS2016 / IGN1988LS (WGS84)", @"https://www.geoid-downloads.example/VallaTro/Orthometric/France/Guadeloupe/"},

            { "RAMG2016 / GUAD88MG (RGAF09)", @"https://www.geoid-downloads.example/VallaTro/Orthometric/France/Guadeloupe/"},
            { "RAMG2016 / IGN1988MG (WGS84)", @"https://www.geoid-downloads.example/VallaTro/Orthometric/France/Guadeloupe/"},

            { "GGGUY15 / GUYA77 (RGFG95)", @"https://www.geoid-downloads.example/VallaTro/Orthometric/France/Guyane/"},

            { "RAMART2016 / MART87 (RGAF09)", @"https://www.geoid-downloads.example/VallaTro/Orthometric/France/Martinique/"},
            { "GGM00v2 / MART87 (WGS84)", @"https://www.geoid-downloads.example/VallaTro/Orthometric/France/Martinique/"},

            { "RAR07 / REUN89 (RGR92)", @"https://www.geoid-downloads.example/VallaTro/Orthometric/France/LaReunion/"},

            { "GG10_SBv2 / GUAD88SB (RGAF09)", @"https://www.geoid-downloads.example/VallaTro/Orthometric/France/SaintBarthelemy/"},

            { "GG10_SMv2 / GUAD88SM (RGAF09)", @"https://www.geoid-downloads.example/VallaTro/Orthometric/France/SaintMartin/"},
        };

        /// <summary>
        /// Files that make up each model, fetched and checked one by one. A model counts as
        /// installed only when every name here exists in its folder, so GEOID12B needs all six
        /// grids present.
        /// </summary>
        internal static readonly Dictionary<string, List<string>> _orthoFiles = new Dictionary<string, List<string>>()
        {
            { "CGG2013a / CGVD2013 (NAD83 CSRS)", new List<string>() { "CGG2013an83.bin" } },
            { "CGG2013a / CGVD2013 (ITRF 2008)", new List<string>() { "CGG2013ai08.bin" } },
            { "HTv2.0 / CGVD28 (NAD83 CSRS)", new List<string>() { "HT2_0.bin" } },
            { "HTMVBC00 / CGVD28 (NAD83 CSRS)", new List<string>() { "HTMVBC00_Abb.bin" } },
            { "GEOID12B / NAVD88 (NAD83 2011/PA11/MA11)", new List<string>() { "g2012ba0.bin", "g2012bg0.bin", "g2012bh0.bin", "g2012bp0.bin", "g2012bs0.bin", "g2012bu0.bin" } },
            { "GEOID18 / NAVD88 (NAD83 2011)", new List<string>() { "g2018p0.bin", "g2018u0.bin" } },
            { "AUSGeoid09 / AHD71 (GDA94)", new List<string>() { "AUSGeoid09.bin"} },
            { "AUSGeoid2020 / AHD71 (GDA2020)", new List <string>(){ "AUSGeoid2020.bin"} },
            { "SWEN17 / RH 2000 (SWEREF 99)", new List<string>() { "SWEN17_RH2000.bin" } },
            { "MAPGEO2015 / DVB-I (SIRGAS 2000)", new List<string>() { "MAPGEO2015_SIRGAS.bin" } },
            { "IceGeoid2011 / ISH2004 (ISN93)", new List<string>() { "IceGeoid2011_ISN93.bin" } },
            { "IceGeoid2011 / ISH2004 (ISN2004)", new List<string>() { "IceGeoid2011_ISN2004.bin" } },
            { "IceGeoid2011 / ISH2004 (ISN2016)", new List<string>() { "IceGeoid2011_ISN2016.bin" } },
            { "GCG2016 / DHHN2016 (ETRS89-DREF91)", new List<string>() { "GCG2016.bin" } },

            { "RAC09_Corse / NGF-IGN78 (RGF93)", new List<string>() { "RAC09_Corse.bin" } },
            { "RAF09 / NGF-IGN69 (RGF93)", new List<string>() { "RAF09_Sete.bin" } },
            { "RAF20 / NGF-IGN69 (RGF93 v2b)", new List<string>(){ "RAF20.bin" } },

            { "RAGTBT2016 / GUAD88 (RGAF09)", new List<string>() { "RAGTBT2016.bin" } },
            { "RAGTBT2016 / IGN1988 (WGS84)", new List<string>() { "RAGTBTW842016.bin" } },
            
            { "RALD2016 / GUAD2008LD (RGAF09)", new List<string>() { "RALD2016.bin" } },
            { "RALD2016 / IGN1992LD (WGS84)", new List<string>() { "RALDW842016.bin" } },

            { "RALS2016 / GUAD88LS (RGAF09)", new List<string>() { "RALS2016.bin" } },
            { "RALS2016 / IGN1988LS (WGS84)", new List<string>() { "RALSW842016.bin" } },

            { "RAMG2016 / GUAD88MG (RGAF09)", new List<string>() { "RAMG2016.bin" } },
            { "RAMG2016 / IGN1988MG (WGS84)", new List<string>() { "RAMGW842016.bin" } },

            { "GGGUY15 / GUYA77 (RGFG95)", new List<string>() { "ggguy15.bin" } },

            { "RAMART2016 / MART87 (RGAF09)", new List<string>() { "RAMART2016.bin" } },
            { "GGM00v2 / MART87 (WGS84)", new List<string>() { "ggm00v2_Martinique_WGS84.bin" } },

            { "RAR07 / REUN89 (RGR92)", new List<string>() { "RAR07_bl.bin" } },

            { "GG10_SBv2 / GUAD88SB (RGAF09)", new List<string>() { "gg10_sbv2.bin" } },

            { "GG10_SMv2 / GUAD88SM (RGAF09)", new List<string>() { "gg10_smv2.bin" } },
        };

        /// <summary>
        /// Subfolder per model, relative to _filesFolder. Models that share a folder are kept apart
        /// only by file name, so deleting one such model removes just its own files and leaves the
        /// folder and its neighbours' files.
        /// </summary>
        internal static readonly Dictionary<string, string> _orthoFolders = new Dictionary<string, string>()
        {
            { "CGG2013a / CGVD2013 (NAD83 CSRS)", @"Orthometric\Canada\CGG2013a-NAD83_CSRS\" },
            { "CGG2013a / CGVD2013 (ITRF 2008)", @"Orthometric\Canada\CGG2013a-ITRF_2008\"},
            { "HTv2.0 / CGVD28 (NAD83 CSRS)", @"Orthometric\Canada\HTv2.0\"},
            { "HTMVBC00 / CGVD28 (NAD83 CSRS)", @"Orthometric\Canada\HTMVBC00\"},
            { "GEOID12B / NAVD88 (NAD83 2011/PA11/MA11)", @"Orthometric\UnitedStates\GEOID12B\"},
            { "GEOID18 / NAVD88 (NAD83 2011)", @"Orthometric\UnitedStates\GEOID18\"},
            { "AUSGeoid09 / AHD71 (GDA94)", @"Orthometric\Australia\AUSGeoid09\"},
            { "AUSGeoid2020 / AHD71 (GDA2020)", @"Orthometric\Australia\AUSGeoid2020\"},
            { "SWEN17 / RH 2000 (SWEREF 99)", @"Orthometric\Sweden\SWEN17-RH2000\"},
            { "MAPGEO2015 / DVB-I (SIRGAS 2000)", @"Orthometric\Brazil\MAPGEO2015\"},
            { "IceGeoid2011 / ISH2004 (ISN93)", @"Orthometric\Iceland\IceGeoid2011\"},
            { "IceGeoid2011 / ISH2004 (ISN2004)", @"Orthometric\Iceland\IceGeoid2011\"},
            { "IceGeoid2011 / ISH2004 (ISN2016)", @"Orthometric\Iceland\IceGeoid2011\"},
            { "GCG2016 / DHHN2016 (ETRS89-DREF91)", @"Orthometric\Germany\GCG2016\" },

            { "RAC09_Corse / NGF-IGN78 (RGF93)", @"Orthometric\France\RAC09\" },
            { "RAF09 / NGF-IGN69 (RGF93)", @"Orthometric\France\RAF09\" },
            { "RAF20 / NGF-IGN69 (RGF93 v2b)", @"Orthometric\France\RAF20\" },

            { "RAGTBT2016 / GUAD88 (RGAF09)", @"Orthometric\France\RAGTBT2016\" },
            { "RAGTBT2016 / IGN1988 (WGS84)", @"Orthometric\France\RAGTBT2016\" },
            
            { "RALD2016 / GUAD2008LD (RGAF09)", @"Orthometric\France\RALD2016\" },
            { "RALD2016 / IGN1992LD (WGS84)", @"Orthometric\France\RALD2016\" },

            { "RALS2016 / GUAD88LS (RGAF09)", @"Orthometric\France\RALS2016\" },
            { "RALS2016 / IGN1988LS (WGS84)", @"Orthometric\France\RALS2016\" },

            { "RAMG2016 / GUAD88MG (RGAF09)", @"Orthometric\France\RAMG2016\" },
            { "RAMG2016 / IGN1988MG (WGS84)", @"Orthometric\France\RAMG2016\" },

            { "GGGUY15 / GUYA77 (RGFG95)", @"Orthometric\France\GGGUY15\" },

            { "RAMART2016 / MART87 (RGAF09)", @"Orthometric\France\RAMART2016\" },
            { "GGM00v2 / MART87 (WGS84)", @"Orthometric\France\GGM00v2\" },

            { "RAR07 / REUN89 (RGR92)", @"Orthometric\France\RAR07\" },

            { "GG10_SBv2 / GUAD88SB (RGAF09)", @"Orthometric\France\GG10\" },

            { "GG10_SMv2 / GUAD88SM (RGAF09)", @"Orthometric\France\GG10\" },
        };
        /// <summary>
        /// Creates the root folder if needed and then every model subfolder. Returns false instead
        /// of throwing when any folder cannot be made, for example for lack of rights.
        /// </summary>
        public static bool MakeDataPath()
        {
            try
            {
                var dataPath = new DirectoryInfo(_filesFolder);
                if (!dataPath.Exists)
                {
                    dataPath.Create();
                }

                // Subfolders are made for all models, not just the one asked for, so any later
                // download or check finds its folder in place.
                return MakeExtraDataPath();
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Directory.CreateDirectory also creates missing parents and does nothing for a folder
        /// that already exists, so repeated calls change nothing and shared folders are simply
        /// visited more than once.
        /// </summary>
        private static bool MakeExtraDataPath()
        {
            try
            {
                foreach (KeyValuePair<string, string> entry in _orthoFolders)
                {
                    Directory.CreateDirectory(Path.Combine(_filesFolder, entry.Value));
                }

                return true;
            }
            catch (Exception)
            {
                // The first failure stops the loop, so folders after it in the table are left
                // unmade.
                return false;
            }
        }
        /// <summary>
        /// Throws KeyNotFoundException for a name not in _orthoFolders; the folder itself is not
        /// checked for existence.
        /// </summary>
        public static string GetFolderPath(string model)
        {
            return Path.Combine(_filesFolder, _orthoFolders[model]);
        }

        /// <summary>
        /// Returns quietly, with nothing fetched, when the folders cannot be made. A failed
        /// download is not caught here and reaches the caller.
        /// </summary>
        public static void Download(string szModel)
        {
            if (!MakeDataPath())
                return;

            // One WebClient is reused for all files of the model and disposed after the last.
            using (WebClient wc = new WebClient())
            {
                foreach (var item in _orthoFiles[szModel])
                {
                    // Example: for GEOID18 this gives the GEOID18 base URL followed by
                    // g2018p0.bin, then by g2018u0.bin on the next pass.
                    var fileUrl = _orthoPath[szModel] + item;
                    var fileLocation = Path.Combine(_filesFolder, _orthoFolders[szModel], item);
                    // Files are fetched in list order, and an existing file of the same name is
                    // overwritten. If one fails, files already written stay on disk and the rest
                    // are not tried, so DoesModelExist then reports false for the model.
                    wc.DownloadFile(fileUrl, fileLocation);
                }
            }
        }

        /// <summary>
        /// Removes only the files listed for the model and leaves its folder in place. An unknown
        /// model throws KeyNotFoundException before anything is deleted.
        /// </summary>
        public static void Delete(string model)
        {
            foreach (var item in _orthoFiles[model])
            {
                // Each path joins root, model folder and file name, the same form Download wrote
                // to.
                File.Delete(Path.Combine(_filesFolder, _orthoFolders[model], item));
            }

        }

        /// <summary>
        /// An unknown name gives null from GetModelFiles, so the Any call throws and the catch
        /// turns that into false.
        /// </summary>
        public static bool DoesModelExist(string szModel)
        {
            try
            {
                var filenames = GetModelFiles(szModel);

                // Any() is tested first because All() is true for an empty sequence, which would
                // otherwise count a model with no files as installed.
                return filenames.Any() && filenames.All(f => File.Exists(Path.Combine(_filesFolder, _orthoFolders[szModel], f)));
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Unlike the indexer used elsewhere, TryGetValue leaves filenames null for an unknown
        /// model instead of throwing.
        /// </summary>
        private static List<string> GetModelFiles(string szModel)
        {
            _orthoFiles.TryGetValue(szModel, out var filenames);

            return filenames;
        }
    }
}
