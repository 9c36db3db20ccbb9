/*
 * One river step: its pixel, its offset from the parent, and a counter whose parity picks the
 * curve's bulge side.
 */
using UnityEngine;

namespace ProceduralGeneration
{
    public class RiverNode
    {
        public Pixel pixel;
        public int[] direction;
        public int concaveCoeff;

        public RiverNode(Pixel pixel, int[] direction, int concaveCoeff)
        {
            this.pixel = pixel;
            this.direction = direction;
            this.concaveCoeff = concaveCoeff;
        }
    }
}
