namespace Briraria.Orthometric
{
	/// <summary>
	/// A latitude and longitude in decimal degrees.
	/// </summary>
	public struct Position
	{
		public double Lat;
		public double Lon;
	}
}
