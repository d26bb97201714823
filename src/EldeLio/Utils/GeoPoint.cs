/*
 * Plain latitude and longitude holders, with a rectangle given by its top-right and bottom-left
 * corners.
 */
namespace EldeLio.Utils
{
    public class GeoPoint
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public class GeoRectangle
    {
        public GeoPoint TopRight { get; set; }

        public GeoPoint BottomLeft { get; set; }
    }
}
