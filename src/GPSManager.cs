using System;

/// <summary>
/// Distances between this player's position and other players' (recommend list).
/// The device reports no position here, so this player stands at 0,0 until one is known.
/// </summary>
public class GPSManager
{
    private static GPSManager _instance;
    private float _latitude;
    private float _longitude;

    public static GPSManager getInstance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GPSManager();
            }
            return _instance;
        }
    }

    /// <summary>Great-circle distance in kilometres.</summary>
    public double GetDistanceWithMine(float latitude, float longitude)
    {
        const double EarthRadius = 6371.0;
        double lat1 = _latitude * Math.PI / 180.0, lat2 = latitude * Math.PI / 180.0;
        double dLat = lat2 - lat1, dLon = (longitude - _longitude) * Math.PI / 180.0;
        double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(lat1) * Math.Cos(lat2) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
        return 2 * EarthRadius * Math.Asin(Math.Min(1.0, Math.Sqrt(a)));
    }
}
