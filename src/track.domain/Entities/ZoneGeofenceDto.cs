/*
 * Describes one geofence shape of a zone: the polygon and zone ids, coordinates as text, a double
 * radius and a type string.
 */
using System;
using System.Collections.Generic;

namespace track.domain.Entities
{
    public class ZoneGeofenceDto
    {
        public string Coordinates { get; set; }
        public Guid IdPolygons { get; set; }
        public Guid IdZones { get; set; }
        public double Radius { get; set; }
        public string Type { get; set; }
    }
}
