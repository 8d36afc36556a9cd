/*
 * Plain fields: minimum latitude and longitude, their steps, counts along each, and IKind.
 */
namespace Briraria.Orthometric
{
    public class GridHeader
    {
        public double LatMin;
        public double LonMin;
        public double LatDelta;
        public double LonDelta;
        public int LatNum;
        public int LonNum;
        public int IKind;
    }
}
