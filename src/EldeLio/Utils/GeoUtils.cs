/*
 * Converts between miles and kilometres, computes great-circle distance and initial bearing
 * between latitude/longitude pairs given in degrees, tests whether a point lies inside a polygon,
 * and projects a point from a centre at a given bearing and distance to build a bounding box.
 * Distances are held in kilometres: GetDistanceKms turns a user value into kilometres and
 * GetDistanceText, GetDistanceLabel and GetSpeedLabel turn kilometres back for display, with
 * isCelsius selecting metric. The class keeps no state beyond its constants.
 */
using System;
using System.Linq;
using EldeLio.Utils;

namespace EldeLio.Utils
{
    /// <summary>
    /// Utilities for geolocations,
    /// </summary>
    public static class GeoUtils
    {

        /// <summary>
        /// Earth Radius in Miles
        /// </summary>
        public const double EarthRadiusMiles = 3956;

        /// <summary>
        /// Earth Radius in Kilometers
        /// </summary>
        public const double EarthRadiusKm = 6376.5;

        /// <summary>
        /// Conversion Constant: Miles to Kilometers
        /// </summary>
        public const double KilometersToMiles = 0.6213712;

        /// <summary>
        /// converts miles to kilometers
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static double MilesToKm(double value)
        {
            // Dividing by miles per kilometre gives kilometres, so 10 miles becomes about 16.09
            // km.
            return value / KilometersToMiles;
        }

        /// <summary>
        /// converts kilometers to miles
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static double KmToMiles(double value)
        {
            // For example, 10 km times 0.6213712 gives about 6.21 miles.
            return value * KilometersToMiles;
        }

        /// <summary>
        /// Calculates the distance between two geolocations
        /// </summary>
        /// <param name="lat1"></param>
        /// <param name="long1"></param>
        /// <param name="lat2"></param>
        /// <param name="long2"></param>
        /// <returns>
        /// distance in KMs
        /// </returns>
        public static double Distance2P(double lat1, double long1, double lat2, double long2)
        {
            double degreesToRadians = (Math.PI / 180.0);

            double latRad1 = (lat1 * degreesToRadians);
            double longRad1 = (long1 * degreesToRadians);

            double latRad2 = (lat2 * degreesToRadians);
            double longRad2 = (long2 * degreesToRadians);

            double deltaLong = (longRad2 - longRad1);
            double deltaLat = (latRad2 - latRad1);

            // Haversine term, the square of half the chord between the points on a unit sphere,
            // which lies between 0 and 1 for valid coordinates.
            double aSin = Math.Sin(deltaLat / 2) * Math.Sin(deltaLat / 2) + Math.Cos(latRad1) * Math.Cos(latRad2) * Math.Sin(deltaLong / 2) * Math.Sin(deltaLong / 2);
            // Central angle in radians. Two equator points one degree of longitude apart give aSin
            // of about 7.6e-5, theta of about 0.01745 and a distance of about 111.3 km.
            double theta = (2 * Math.Atan2(Math.Sqrt(aSin), Math.Sqrt(1 - aSin)));

            double convert = EarthRadiusKm * theta;

            return convert;
        }

        /// <summary>
        /// Calculates an angle between two geolocations
        /// </summary>
        /// <param name="lat1"></param>
        /// <param name="lon1"></param>
        /// <param name="lat2"></param>
        /// <param name="lon2"></param>
        /// <returns></returns>
        public static double Angle2P(double lat1, double lon1, double lat2, double lon2)
        {
            lat1 *= Math.PI / 180.0;
            lon1 *= Math.PI / 180.0;
            lat2 *= Math.PI / 180.0;
            lon2 *= Math.PI / 180.0;

            double dLon = lon2 - lon1;

            // y and x are the east and north components of the initial bearing, so Atan2 yields
            // degrees clockwise from north in the range -180 to 180.
            double y = Math.Cos(lat2) * Math.Sin(dLon);
            double x = Math.Cos(lat1) * Math.Sin(lat2) - Math.Sin(lat1) * Math.Cos(lat2) * Math.Cos(dLon);
            double angle = Math.Atan2(y, x);
            angle *= 180.0 / Math.PI;

            // Brings the bearing into [0, 360). Going due west gives -90, which becomes 270, while
            // due east from (0,0) to (0,1) stays at 90.
            while (angle < 0.0)
            {
                angle += 360.0;
            }
            while (angle >= 360.0)
            {
                angle -= 360.0;
            }

            return angle;
        }

        public static bool PointInPolygon(double pntX, double pntY, double[] xp, double[] yp)
        {
            bool result = false;
            // Any exception ends the test and returns the result reached so far, so a null array
            // yields false.
            try
            {
                // The polygon is closed implicitly, and vertices beyond the shorter array are
                // ignored.
                int length = Math.Min(xp.Length, yp.Length);
                // j trails i, so each pass checks the edge from vertex j to vertex i, starting
                // with the edge from the last vertex to the first.
                for (int i = 0, j = length - 1; i < length; j = i++)
                {
                    // The half-open test counts a shared vertex only once and skips horizontal
                    // edges, which also keeps the division below from being by zero.
                    if (((yp[i] <= pntY) && (pntY < yp[j])) ||
                        ((yp[j] <= pntY) && (pntY < yp[i])))
                    {
                        // Computes where the edge crosses the horizontal line through the point
                        // and counts crossings to its right. For the unit square and the point
                        // (0.5, 0.5), only the right edge at x = 1 qualifies, giving one toggle
                        // and true.
                        if (pntX < (xp[j] - xp[i]) * (pntY - yp[i]) / (yp[j] - yp[i]) + xp[i])
                        {
                            result = !result;// same as `odd = !odd`
                        }
                    }
                }

            }
            catch(Exception)
            {

            }
            return result;
        }

        public static double? GetDistanceKms(double? distanceValue, bool isCelsius)
        {
            double? distanceKms = null;
            if (distanceValue != null)
            {
                // A metric value is already in kilometres, and any other value is treated as
                // miles. A null input gives null.
                if (isCelsius)
                {
                    distanceKms = distanceValue.Value;
                }
                else
                {
                    distanceKms = MilesToKm(distanceValue.Value);
                }
            }

            return distanceKms;
        }

        public static string GetDistanceText(double? distanceKms, bool isCelsius)
        {
            string distanceValue = "";
            if (distanceKms != null)
            {
                if (isCelsius)
                {
                    // Uses the current culture and no rounding, and returns an empty string for
                    // null.
                    distanceValue = distanceKms.Value.ToString();
                }
                else
                {
                    distanceValue = KmToMiles(distanceKms.Value).ToString();
                }
            }
            return distanceValue;
        }

        /// <summary>
        /// gets a label with the distance value
        /// </summary>
        /// <param name="distance"></param>
        /// <param name="isCelsius"></param>
        /// <returns></returns>
        public static string GetDistanceLabel(double distance, bool isCelsius)
        {
            string label = "";
            if (isCelsius)
            {
                // Keeps one decimal place, so 12.345 gives "12.3 km", while a non-metric 10 km
                // gives "6.2 MI".
                label = $"{distance:0.0} km";
            }
            else
            {
                label = $"{KmToMiles(distance):0.0} MI";
            }
            return label;
        }

        /// <summary>
        /// gets a label with the speed value
        /// </summary>
        /// <param name="speed">speed value in km/h</param>
        /// <param name="isCelsius"></param>
        /// <returns></returns>
        public static string GetSpeedLabel(double speed, bool isCelsius)
        {
            string label = "";
            if (isCelsius)
            {
                label = $"{speed:0.0} km/h";
            }
            else
            {
                // The speed is in km/h, and the same factor converts it, so 100 gives "62.1 MPH".
                label = $"{KmToMiles(speed):0.0} MPH";
            }

            return label;
        }

        /// <summary>
        /// calcula la caja que circunscribe un rango en function de un punto central
        /// </summary>
        /// <param name="center"></param>
        /// <param name="distance"></param>
        /// <returns></returns>
        public static GeoRectangle GetBoundingBox(GeoPoint center, float distance)
        {
            var boundingBox = new GeoRectangle();
            // The corners lie along the diagonals, so distance is the half-diagonal. A distance of
            // 10 km places the corners roughly 7.07 km north and east, and south and west, of the
            // centre.
            boundingBox.TopRight = GetPointAtAngleAndDistance(center, 45, distance);
            boundingBox.BottomLeft = GetPointAtAngleAndDistance(center, 225, distance);
            return boundingBox;
        }

        public static GeoPoint GetPointAtAngleAndDistance(GeoPoint center, float angle, float distance)
        {
            // Holds the angular distance in radians, which is distance divided by a radius of
            // 6371.01, so distance is taken in kilometres.
            double bearing = distance / 6371.01;
            double zSin = Math.Sin(bearing);
            double zCos = Math.Cos(bearing);
            double cLatitudeRad = DegreesToRadians(center.Latitude);
            double cLongitudeRad = DegreesToRadians(center.Longitude);

            double cLatitudeRadCos = Math.Cos(cLatitudeRad);
            double cLatitudeRadSin = Math.Sin(cLatitudeRad);
            double angleRad = DegreesToRadians(angle);
            // Destination latitude on a sphere, found from the centre latitude, the angular
            // distance and the bearing angle in degrees clockwise from north.
            double pLatitude = Math.Asin(cLatitudeRadSin * zCos + cLatitudeRadCos * zSin * Math.Cos(angleRad));
            double pLongitude = cLongitudeRad + Math.Atan2(Math.Sin(angleRad) * zSin * cLatitudeRadCos, zCos - cLatitudeRadSin * Math.Sin(pLatitude));
            return new GeoPoint { Latitude = RadiansToDegrees(pLatitude), Longitude = RadiansToDegrees(pLongitude) };
        }

        public static double DegreesToRadians(double degrees)
        {
            return degrees * (Math.PI / 180.0);
        }

        public static double RadiansToDegrees(double radians)
        {
            return radians * (180 / Math.PI);
        }
    }
}
