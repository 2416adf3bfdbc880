// Stand-in for Apple's CoreLocation (Xamarin.iOS's CoreLocation namespace): the location manager the app delegates
// configure and start, and the locations it reports. The phone's location fixes come from the host or a test,
// through CLLocationManager.UpdateLocations.
using System;
using System.Collections.Generic;
using Foundation;

namespace CoreLocation
{
	public struct CLLocationCoordinate2D
	{
		public double Latitude;
		public double Longitude;

		public CLLocationCoordinate2D(double latitude, double longitude)
		{
			Latitude = latitude;
			Longitude = longitude;
		}
	}

	public class CLLocation : NSObject
	{
		/// <summary>Accuracy of about a kilometre, in metres.</summary>
		public static double AccuracyKilometer => 1000;

		public CLLocation(double latitude, double longitude)
		{
			Coordinate = new CLLocationCoordinate2D(latitude, longitude);
		}

		public CLLocationCoordinate2D Coordinate { get; }

		/// <summary>Speed in metres per second; negative when the fix carries no speed (as a fix made from a
		/// coordinate alone).</summary>
		public double Speed { get; } = -1;

		/// <summary>Great-circle distance in metres (used for the manager's distance filter).</summary>
		internal double DistanceTo(CLLocation other)
		{
			const double earthRadius = 6371000;
			double rad(double d) => d * Math.PI / 180;
			var dLat = rad(other.Coordinate.Latitude - Coordinate.Latitude);
			var dLon = rad(other.Coordinate.Longitude - Coordinate.Longitude);
			var a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) +
				Math.Cos(rad(Coordinate.Latitude)) * Math.Cos(rad(other.Coordinate.Latitude)) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
			return 2 * earthRadius * Math.Asin(Math.Min(1, Math.Sqrt(a)));
		}
	}

	public class CLLocationsUpdatedEventArgs : EventArgs
	{
		public CLLocationsUpdatedEventArgs(CLLocation[] locations)
		{
			Locations = locations;
		}

		public CLLocation[] Locations { get; }
	}

	public class CLLocationManager : NSObject
	{
		static readonly List<WeakReference<CLLocationManager>> managers = new List<WeakReference<CLLocationManager>>();
		readonly object gate = new object();
		CLLocation lastDelivered;

		public CLLocationManager()
		{
			lock (managers)
			{
				managers.RemoveAll(w => !w.TryGetTarget(out _));
				managers.Add(new WeakReference<CLLocationManager>(this));
			}
		}

		/// <summary>The stand-in phone has location services switched on.</summary>
		public static bool LocationServicesEnabled => true;

		public bool PausesLocationUpdatesAutomatically { get; set; } = true;
		public bool AllowsBackgroundLocationUpdates { get; set; }

		/// <summary>Metres; negative means best accuracy.</summary>
		public double DesiredAccuracy { get; set; } = -1;

		/// <summary>Metres a new fix must lie from the last one reported to be reported; zero or negative: every fix.</summary>
		public double DistanceFilter { get; set; } = -1;

		public event EventHandler<CLLocationsUpdatedEventArgs> LocationsUpdated;

		/// <summary>Stand-in state: the app asked for "when in use" authorization.</summary>
		public bool WhenInUseAuthorizationRequested { get; private set; }

		/// <summary>Stand-in state: the app asked for "always" authorization.</summary>
		public bool AlwaysAuthorizationRequested { get; private set; }

		/// <summary>Stand-in state: StartUpdatingLocation was called.</summary>
		public bool IsUpdatingLocation { get; private set; }

		/// <summary>Stand-in state: StartMonitoringSignificantLocationChanges was called.</summary>
		public bool IsMonitoringSignificantLocationChanges { get; private set; }

		public void RequestWhenInUseAuthorization() => WhenInUseAuthorizationRequested = true;

		public void RequestAlwaysAuthorization() => AlwaysAuthorizationRequested = true;

		public void StartUpdatingLocation() => IsUpdatingLocation = true;

		public void StartMonitoringSignificantLocationChanges() => IsMonitoringSignificantLocationChanges = true;

		/// <summary>
		/// Host/test entry: the phone's location hardware produced these fixes (oldest first). While updating or
		/// monitoring significant changes is started, the manager reports the fixes that lie at least DistanceFilter
		/// metres from the last fix it reported (all of them when DistanceFilter is zero or negative) through
		/// LocationsUpdated, on the calling thread. Returns whether LocationsUpdated was raised.
		/// </summary>
		public bool UpdateLocations(params CLLocation[] locations)
		{
			if (locations == null || locations.Length == 0)
				return false;
			var reported = new List<CLLocation>();
			lock (gate)
			{
				if (!IsUpdatingLocation && !IsMonitoringSignificantLocationChanges)
					return false;
				foreach (var location in locations)
				{
					if (location == null)
						continue;
					if (DistanceFilter > 0 && lastDelivered != null && lastDelivered.DistanceTo(location) < DistanceFilter)
						continue;
					reported.Add(location);
					lastDelivered = location;
				}
			}
			if (reported.Count == 0)
				return false;
			LocationsUpdated?.Invoke(this, new CLLocationsUpdatedEventArgs(reported.ToArray()));
			return true;
		}

		/// <summary>
		/// Host/test entry: the phone's location hardware produced these fixes; every location manager of the app
		/// handles them as UpdateLocations does (managers the app keeps privately are reached this way).
		/// Returns how many managers raised LocationsUpdated.
		/// </summary>
		public static int UpdateAllLocations(params CLLocation[] locations)
		{
			var targets = new List<CLLocationManager>();
			lock (managers)
			{
				managers.RemoveAll(w => !w.TryGetTarget(out _));
				foreach (var w in managers)
					if (w.TryGetTarget(out var m))
						targets.Add(m);
			}
			int reported = 0;
			foreach (var m in targets)
				if (m.UpdateLocations(locations))
					reported++;
			return reported;
		}
	}
}
