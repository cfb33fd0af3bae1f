// Stand-in for Xam.Plugin.Geolocator (not served here): the position is the one the device
// stand-in reports (Position); with none, no fix arrives within the timeout and null comes back.
using System;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
            Timestamp = DateTimeOffset.Now;
        }

        public double Latitude { get; }
        public double Longitude { get; }
        public DateTimeOffset Timestamp { get; }
    }
}

namespace Plugin.Geolocator
{
    public class GeolocatorImplementation
    {
        public double DesiredAccuracy { get; set; } = 100;

        public Position Position { get; set; }

        public Task<Position> GetPositionAsync(TimeSpan? timeout = null) => Task.FromResult(Position);
    }

    public static class CrossGeolocator
    {
        public static GeolocatorImplementation Current { get; } = new GeolocatorImplementation();
    }
}
