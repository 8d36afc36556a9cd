/*
 * Parses a fixed-column card into a Position, building hemisphere-plus-DMS strings from columns
 * 44–68 for DMS2DD.
 */
namespace Briraria.Orthometric{
	public static class Readers{

		public static Position BB80LL(string card){

            Position req = default(Position);

			string ss_lat = card.Substring(55, 1) + card.Substring(44, 6) + "." + card.Substring(50, 5);
			string  ss_lon = card.Substring(68, 1) + card.Substring(56, 7) + "." + card.Substring(63, 5);

			req.Lat = Utilities.DMS2DD( ss_lat );
			req.Lon = Utilities.DMS2DD( ss_lon );

			return req;
		}

	}
}
