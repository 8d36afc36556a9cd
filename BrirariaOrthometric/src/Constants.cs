/*
 * Holds shared constants: strings naming geoid model and height datum combinations, integer size
 * limits, and ellipsoid values. Of these, E2, AX and PI feed the geometry in Utilities. The model
 * strings are const and compiled into callers. The limits and ellipsoid values are static fields,
 * so any code may reassign them at run time and later readers see the change.
 */
using System;

namespace Briraria.Orthometric{
	public static class Constants {

		// Models from
		// https://geodesy.noaa.gov/GEOID/geoid-model-names.xml
		public const string CANADA_CGG2013a_NAD83 = "CGG2013a / CGVD2013 (NAD83 CSRS)";
		public const string CANADA_CGG2013a_ITRF = "CGG2013a / CGVD2013 (ITRF 2008)";
		public const string CANADA_HTv20 = "HTv2.0 / CGVD28 (NAD83 CSRS)";
		public const string CANADA_HTMVBC00 = "HTMVBC00 / CGVD28 (NAD83 CSRS)";

		public const string US_GEOID12B = "GEOID12B / NAVD88 (NAD83 2011/PA11/MA11)";
		public const string US_GEOID18 = "GEOID18 / NAVD88 (NAD83 2011)";

		public const string AUSTRALIA_AUSGeoid09 = "AUSGeoid09 / AHD71 (GDA94)";
		public const string AUSTRALIA_AUSGeoid2020 = "AUSGeoid2020 / AHD71 (GDA2020)";

		public const string SWEDEN_SWEN17RH2000 = "SWEN17 / RH 2000 (SWEREF 99)";

		public const string BRAZIL_MAPGEO2015 = "MAPGEO2015 / DVB-I (SIRGAS 2000)";

		public const string ICELAND_IceGeoid2011_ISN93 = "IceGeoid2011 / ISH2004 (ISN93)";
		public const string ICELAND_IceGeoid2011_ISN2004 = "IceGeoid2011 / ISH2004 (ISN2004)";
		public const string ICELAND_IceGeoid2011_ISN2016 = "IceGeoid2011 / ISH2004 (ISN2016)";

		public const string GERMANY_GCG2016_NW = "GCG2016 / DHHN2016 (ETRS89-DREF91)";

		public const string FRANCE_RAC09_Corse = "RAC09_Corse / NGF-IGN78 (RGF93)";
		public const string FRANCE_RAF09 = "RAF09 / NGF-IGN69 (RGF93)";
		public const string FRANCE_RAF20 = "RAF20 / NGF-IGN69 (RGF93 v2b)";

		/// <summary>
		/// Several models appear once per frame, and each pair differs at least in its
		/// parenthesised frame, so lookups must compare whole strings rather than the model name
		/// alone.
		/// </summary>
		public const string FRANCE_GP_RAGTBT2016_RGAF09 = "RAGTBT2016 / GUAD88 (RGAF09)";
		public const string FRANCE_GP_RAGTBT2016_WGS84 = "RAGTBT2016 / IGN1988 (WGS84)";
		public const string FRANCE_GP_RALD2016_RGAF09 = "RALD2016 / GUAD2008LD (RGAF09)";
		public const string FRANCE_GP_RALD2016_WGS84 = "RALD2016 / IGN1992LD (WGS84)";
		public const string FRANCE_GP_RALS2016_RGAF09 = "RALS2016 / GUAD88LS (RGAF09)";
		public const string FRANCE_GP_RALS2016_WGS84 = "RALS2016 / IGN1988LS (WGS84)";
		public const string FRANCE_GP_RAMG2016_RGAF09 = "RAMG2016 / GUAD88MG (RGAF09)";
		public const string FRANCE_GP_RAMG2016_WGS84 = "RAMG2016 / IGN1988MG (WGS84)";

		public const string FRANCE_GUF_GGGUY15 = "GGGUY15 / GUYA77 (RGFG95)";

		public const string FRANCE_MQ_RAMART2016 = "RAMART2016 / MART87 (RGAF09)";
		public const string FRANCE_MQ_GGM00v2 = "GGM00v2 / MART87 (WGS84)";

		public const string FRANCE_RE_RAR07 = "RAR07 / REUN89 (RGR92)";

		public const string FRANCE_BL_GG10_SBv2 = "GG10_SBv2 / GUAD88SB (RGAF09)";
		public const string FRANCE_MF_GG10_SMv2 = "GG10_SMv2 / GUAD88SM (RGAF09)";

		/// <summary>
		/// WW is the only constant here that does not follow the model / datum (frame) form.
		/// </summary>
		public const string WW = "WW";  //these is a temporary holder for datum combinations

		/// <summary>
		/// These limits are plain static ints, not const, so a value changed at run time is seen by
		/// every later reader; nothing in this class keeps them positive.
		/// </summary>
		public static int MAX_MOSAIC = 1100;
		public static int MAX_MOSAIC_LIST = 1100;
		public static int MAX_MOSAIC_COUNTY = 13000;
		public static int MAX_MOSAIC_PROJ = 1100;
		public static int MAX_MOSAIC_QUAD = 1100;
		public static int MAX_MOSAIC_PROJ_INIT = 2000;
		public static int MAX_UNADJ_PROJ = 5000;
		public static int MAX_RADIUS_ITER = 20;
		public static int L_LENGTH = 255;
		public static int MAX_CHAR = 80;
		public static int MAX_ARC_CHAR = 1024;
		public static int MAX_CMD = 255;
		public static int MAX_BLOCK = 300;
		public static int MAX_ANT_BLOCK = 1500;
		public static int MAX_PH_PAT_BLOCK = 400;
		public static int MAX_EDIT_BLOCK = 15;
		public static int MAX_NET_STATUS = 20;
		public static int MAX_HISTORY = 100;
		public static int MAX_DESC = 1000;
		public static int MAX_DIR = 1000;
		public static int MAX_DIST = 100;
		public static int MAX_LEV = 100;
		public static int MAX_VERT = 100;
		public static int MAX_LIST = 4500;
		public static int MAX_ASTRO = 300;
		public static int MAX_GRP = 10000;
		public static int MAX_VECTORS = 18000;
		public static int MAX_CORR = 2000;
		public static int MAX_COV = 600;
		public static int MAX_CORR_LOAD = 80000;
		public static int MAX_COV_LOAD = 12000;
		public static int MAX_DEFL = 20;
		public static int MAX_ELLIP = 20;
		public static int MAX_HGZ = 100;
		public static int MAX_BOXSCORE = 100;
		public static int MAX_STATES = 300;
		public static int MAX_REGIONS = 5000;
		public static int MAX_CENSUS = 2000;
		public static int MAX_ERRORS = 100;
		public static int MAX_UIDS = 1200;
		public static int MAX_MARK = 20000;
		public static int MAX_ABBR = 600;
		public static int MAX_ALIAS = 10;
		public static int MAX_PARENT = 50;
		public static int MAX_DOPPLER = 50;
		public static int MAX_DISTRICT = 200;
		public static int MAX_BORDER = 1000;
		public static int MAX_QUAKE = 50;
		public static int MAX_AIRPORT = 100;
		public static int MAX_VERTCON_GRIDS = 3;
		public static int MAX_HPGN_GRIDS = 55;
		public static int MXAREA = 55;
		public static int MAX_CAR97_GRIDS = 2;
		public static int MAX_MEX97_GRIDS = 3;
		public static int MAX_EGM96_GRIDS = 1;
		public static int MAX_DCAR97_GRIDS = 6;
		public static int MAX_GEOID99_GRIDS = 14;
		public static int MAX_GEOID03_GRIDS = 14;
		public static int MAX_GEOID06_GRIDS = 4;
		public static int MAX_GEOID09_GRIDS = 16;
		public static int MAX_DEFLEC_GRIDS = 14;
		public static int MAX_NADCON_GRIDS = 11;
		public static int MAX_USERS = 200;
		public static int MAX_COUNTIES_REGIONS = 1000;
		public static int MAX_STATES_REGIONS = 5000;
		public static int MAX_REGION_PER_ID = 30;
		public static int MAX_COUNTIES_PER_STATE = 1000;
		public static int MAX_VM = 10;
		public static int IMAGES_PER_UID = 10;

		/// <summary>
		/// PI is computed as 4·atan(1), which matches Math.PI to double precision; ToRadians and
		/// FromRadians both use it.
		/// </summary>
		public static double PI = 4.0 * Math.Atan(1.0);
		/// <summary>
		/// E2 and AX enter ComputeDist's ellipsoid formula as the squared eccentricity and the
		/// equatorial radius, so its distances come out in AX's unit, meters. AX holds the same
		/// value as NAD83_AX.
		/// </summary>
		public static double E2 = 0.006694380022903416;
		public static double AX = 6378137.0;
		public static double NAD83_AX = 6378137.0;
		public static double NAD27_AX = 6378206.4;
		public static double NAD83_RF = 298.257222101;
		public static double NAD27_RF = 294.9786982138;

		public static int QUAL_TEXT_LEN = 200;
	}
}
