namespace Briraria.Orthometric
{
	/// <summary>
	/// A grid node's position and value, weighted by IDWInterpolate.
	/// </summary>
	public class IDWPoint
	{
		public double Lat { get; set; }
		public double Lon { get; set; }
		public double Value { get; set; }

		public IDWPoint(double lat, double lon, double value)
		{
			Lat = lat;
			Lon = lon;
			Value = value;
		}
	}
}
