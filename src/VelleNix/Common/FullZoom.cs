/*
 * Builds one Envelope that encloses every point, polyline and polygon in a list, widened on each
 * side by a margin.
 */
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.Client.Geometry;

namespace VelleNix.Common
{
    public class FullZoom
    {
        /// <summary>
        /// Tinh extent cua envelope
        /// </summary>
        /// <param name="pGeometryList">pGeometryList</param>
        /// <returns></returns>
        public static Envelope GetEnvelope(List<Geometry> pGeometryList, double margin)
        {
            Envelope fullExtent = new Envelope();
            // Get the extent of all the graphics on the layer
            List<Envelope> graphicExtents = new List<Envelope>();
            // A null or empty list skips the computation and returns a new Envelope whose bounds
            // were never assigned.
            if (pGeometryList != null && pGeometryList.Count > 0)
            {
                foreach (Geometry p in pGeometryList)
                {
                    // Only these three geometry kinds contribute. Any other Geometry subtype is
                    // skipped.
                    if (p is MapPoint || p is Polyline || p is Polygon)
                        graphicExtents.Add(p.Extent);
                }

                // Each bound is taken over the non-null extents and pushed outward by margin. For
                // example, x extents 2..5 and 4..9 with margin 1 give XMin 1 and XMax 10. If no
                // extent qualifies, Max and Min on the empty sequence throw
                // InvalidOperationException.
                fullExtent.XMax = graphicExtents.Where(o => o != null).Select(o => o.XMax).Max() + margin;
                fullExtent.YMax = graphicExtents.Where(o => o != null).Select(o => o.YMax).Max() + margin;
                fullExtent.XMin = graphicExtents.Where(o => o != null).Select(o => o.XMin).Min() - margin;
                fullExtent.YMin = graphicExtents.Where(o => o != null).Select(o => o.YMin).Min() - margin;
            }

            return fullExtent;
        }
    }
}
