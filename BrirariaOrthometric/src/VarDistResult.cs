/*
 * Pairs two DatFile lists, one named Variance and one named Distance.
 */
using System.Collections.Generic;

namespace Briraria.Orthometric
{
    public class VarDistResult
    {
        public List<DatFile> Variance { get; set; }
        public List<DatFile> Distance { get; set; }
    }
}
