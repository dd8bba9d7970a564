/*
 * Great-circle distance in meters between two latitude and longitude pairs, using the spherical
 * law of cosines.
 */
using System;

public static class LocationUtils {
   public static double Distance (double lat1, double lon1, double lat2, double lon2) {
      double theta = lon1 - lon2;
      double dist = Math.Sin(deg2rad(lat1)) * Math.Sin(deg2rad(lat2)) + 
                    Math.Cos(deg2rad(lat1)) * Math.Cos(deg2rad(lat2)) * Math.Cos(deg2rad(theta));
      // Clamping to 1 stops rounding from passing Acos a value above 1, which would return NaN.
      dist = Math.Acos(Math.Min(dist, 1));
      dist = rad2deg(dist);
      // Converts arc degrees to statute miles, then to kilometers, then to meters, so one degree
      // is about 111,189 m.
      dist = dist * 60 * 1.1515;
      dist = dist * 1.609344 * 1000;
  
      return dist;
    }

    private static double deg2rad(double deg) {
        return (deg * Math.PI / 180);
    }

    private static double rad2deg(double rad) {
        return (rad / Math.PI * 180);
    }
 }
