/*
 * Holds one zone's shape data, with ids, name, and type and radius as strings, plus a list of
 * Coordinates that each wrap one coordinate string.
 */
using System;
using System.Collections.Generic;

namespace track.application.Logic.Objects
{
    public class Polygons
    {
        public Guid idPolygons { get; set; }
        public Guid idZones { get; set; }
        public string zoneName { get; set; }
        public string type { get; set; }
        public string radius { get; set; }
        public List<Coordinates> coordinates { get; set; }
    }
    public class Coordinates
    {
        public string coordinates { get; set; }
    }
}
