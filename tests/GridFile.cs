using System;
using System.IO;
using System.Linq;

namespace VallaTro.Tests
{
    /// <summary>
    /// Writes a small geoid grid in the layout DatFile reads: a 44-byte header, then the node values
    /// row by row; swapped writes every number in the other byte order.
    /// </summary>
    public static class GridFile
    {
        public const double LatMin = 40, LonMin = 250, Delta = 0.5;
        public const int Nodes = 10;

        /// <summary>The surface the grid samples; linear, so every interpolation gives it exactly.</summary>
        public static double Height(double lat, double lon) => 10 + 2 * lat + 3 * lon;

        public static void Write(string path, bool swapped = false, Func<double, double, double> height = null)
        {
            height = height ?? Height;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var writer = new BinaryWriter(File.Create(path)))
            {
                Action<byte[]> put = bytes => writer.Write(swapped ? bytes.Reverse().ToArray() : bytes);
                foreach (double d in new[] { LatMin, LonMin, Delta, Delta })
                    put(BitConverter.GetBytes(d));
                foreach (int i in new[] { Nodes, Nodes, 1 })
                    put(BitConverter.GetBytes(i));
                for (int row = 0; row < Nodes; row++)
                    for (int col = 0; col < Nodes; col++)
                        put(BitConverter.GetBytes((float)height(LatMin + row * Delta, LonMin + col * Delta)));
            }
        }
    }
}
