namespace Briraria.Orthometric
{
	/// <summary>
	/// Record layouts Dataset reads and writes: free formats 1 and 2 in files, 4 on the screen, and
	/// the WSD forms that add standard deviation and distance columns.
	/// </summary>
	public enum Format
	{
		FF1,
		FF2,
		FF1WSD,
		FF4,
		FF4WSD
	}
}
