// Stand-in for Apple's Foundation framework (Xamarin.iOS's Foundation namespace): objects, strings, collections, data,
// user defaults, bundle, notifications and dates, as the library calls them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

namespace Foundation
{
	public class NSObject : IDisposable
	{
		public void InvokeOnMainThread(Action action) => UIKit.MainLoop.Invoke(action);
		public void BeginInvokeOnMainThread(Action action) => UIKit.MainLoop.Post(action);

		public static NSObject FromObject(object obj)
		{
			switch (obj)
			{
				case null: return null;
				case NSObject o: return o;
				case string s: return new NSString(s);
				case IConvertible c when c.GetTypeCode() != TypeCode.Object: return new NSNumber(Convert.ToDouble(c));
				default: throw new ArgumentException("Cannot convert " + obj.GetType());
			}
		}

		/// <summary>
		/// Any key gives null in this stub, whereas real key-value coding on an object without that
		/// key raises an exception.
		/// </summary>
		public virtual NSObject ValueForKey(NSString key) => null;

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing) { }
	}

	public class NSString : NSObject
	{
		readonly string value;
		/// <summary>
		/// A null string becomes an empty NSString here, whereas Xamarin.iOS's constructor throws
		/// ArgumentNullException.
		/// </summary>
		public NSString(string str) { value = str ?? ""; }
		public override string ToString() => value;
		public nint Length => value.Length;
		public override bool Equals(object obj) => obj is NSString s && s.value == value;
		public override int GetHashCode() => value.GetHashCode();
		public static implicit operator string(NSString s) => s?.value;
		public static explicit operator NSString(string s) => s == null ? null : new NSString(s);

		public static IntPtr CreateNative(string str) => str == null ? IntPtr.Zero : Marshal.StringToHGlobalUni(str);
		public static void ReleaseNative(IntPtr handle) { if (handle != IntPtr.Zero) Marshal.FreeHGlobal(handle); }
		public static string FromHandle(IntPtr handle) => handle == IntPtr.Zero ? null : Marshal.PtrToStringUni(handle);
	}

	public class NSNumber : NSObject
	{
		readonly double value;
		public NSNumber(double value) { this.value = value; }
		public NSNumber(float value) { this.value = value; }
		public override string ToString() => value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	public struct NSRange
	{
		public nint Location, Length;
		public NSRange(nint location, nint length) { Location = location; Length = length; }
	}

	public class NSAttributedString : NSObject
	{
		public NSAttributedString(string str, UIKit.UIFont font = null, UIKit.UIColor foregroundColor = null)
		{
			Value = str;
			Font = font;
			ForegroundColor = foregroundColor;
		}
		public string Value { get; }
		public UIKit.UIFont Font { get; }
		public UIKit.UIColor ForegroundColor { get; }
		public override string ToString() => Value;
	}

	public class NSSet : NSObject
	{
		readonly NSObject[] items;
		public NSSet(params NSObject[] objs) { items = objs ?? new NSObject[0]; }
		public NSObject AnyObject => items.FirstOrDefault();
		public nuint Count => (nuint)items.Length;
		public T[] ToArray<T>() where T : class => items.OfType<T>().ToArray();
	}

	public class NSArray : NSObject
	{
		protected readonly List<NSObject> items = new List<NSObject>();
		public static NSArray FromObjects(params object[] items)
		{
			var array = new NSArray();
			foreach (var item in items)
				array.items.Add(FromObject(item));
			return array;
		}
		public nuint Count => (nuint)items.Count;
		public T GetItem<T>(nuint index) where T : NSObject => (T)items[(int)index];
		public NSObject this[int index] => items[index];
	}

	public class NSMutableArray : NSArray
	{
		public void Add(NSObject obj) => items.Add(obj);
	}

	public class NSDictionary : NSObject
	{
		protected readonly Dictionary<NSObject, NSObject> values = new Dictionary<NSObject, NSObject>();
		public NSDictionary() { }
		public NSDictionary(NSObject key, NSObject value) { values[key] = value; }
		public static NSDictionary FromObjectAndKey(NSObject obj, NSObject key) => new NSDictionary(key, obj);
		public static NSDictionary FromObjectsAndKeys(object[] objects, object[] keys)
		{
			var d = new NSDictionary();
			for (int i = 0; i < objects.Length; i++)
				d.values[FromObject(keys[i])] = FromObject(objects[i]);
			return d;
		}
		public NSObject ObjectForKey(NSObject key) => key != null && values.TryGetValue(key, out var v) ? v : null;
		public override NSObject ValueForKey(NSString key) => ObjectForKey(key);
		public NSObject this[NSObject key] => ObjectForKey(key);
		public NSObject[] Keys => values.Keys.ToArray();
		public nuint Count => (nuint)values.Count;
	}

	public class NSData : NSObject
	{
		readonly byte[] bytes;
		GCHandle pin;
		NSData(byte[] bytes) { this.bytes = bytes; }
		public static NSData FromArray(byte[] buffer) => new NSData((byte[])buffer.Clone());
		public static NSData FromFile(string path) => File.Exists(path) ? new NSData(File.ReadAllBytes(path)) : null;
		public nuint Length => (nuint)bytes.Length;
		public IntPtr Bytes
		{
			get
			{
				if (!pin.IsAllocated)
					pin = GCHandle.Alloc(bytes, GCHandleType.Pinned);
				return pin.AddrOfPinnedObject();
			}
		}
		public byte[] ToArray() => (byte[])bytes.Clone();
		/// <summary>
		/// auxiliaryFile is ignored and the bytes are written straight to the file, whereas the
		/// real method writes through a temporary file and renames it when the flag is true.
		/// </summary>
		public bool Save(string file, bool auxiliaryFile, out NSError error)
		{
			error = null;
			try
			{
				File.WriteAllBytes(file, bytes);
				return true;
			}
			catch (Exception e)
			{
				error = new NSError(e.Message);
				return false;
			}
		}
		public bool Save(string file, bool auxiliaryFile) => Save(file, auxiliaryFile, out _);
		protected override void Dispose(bool disposing)
		{
			if (pin.IsAllocated)
				pin.Free();
		}
	}

	public class NSError : NSObject
	{
		public NSError(NSString domain, nint code, NSDictionary userInfo = null)
		{
			Domain = domain;
			Code = code;
			UserInfo = userInfo;
			LocalizedDescription = domain + " error " + code;
		}
		public NSError(string description) { LocalizedDescription = description; Domain = new NSString("NSCocoaErrorDomain"); }
		public NSString Domain { get; }
		public nint Code { get; }
		public NSDictionary UserInfo { get; }
		public string LocalizedDescription { get; }
		public override string ToString() => LocalizedDescription;
	}

	public class NSUrl : NSObject
	{
		NSUrl(string url) { AbsoluteString = url; }
		public static NSUrl FromString(string url) => Uri.TryCreate(url, UriKind.Absolute, out _) ? new NSUrl(url) : null;
		public string AbsoluteString { get; }
		public override string ToString() => AbsoluteString;
	}

	public class NSUrlRequest : NSObject
	{
		public static NSUrlRequest FromUrl(NSUrl url) => new NSUrlRequest { Url = url };
		public NSUrl Url { get; private set; }
	}

	/// <summary>In memory, as on a freshly installed app.</summary>
	public class NSUserDefaults : NSObject
	{
		readonly Dictionary<string, string> values = new Dictionary<string, string>();
		public static NSUserDefaults StandardUserDefaults { get; } = new NSUserDefaults();
		public string StringForKey(string key) { lock (values) return values.TryGetValue(key, out var v) ? v : null; }
		public void SetString(string value, string key) { lock (values) values[key] = value; }
	}

	/// <summary>The app's bundle is the folder of the running app.</summary>
	public class NSBundle : NSObject
	{
		public static NSBundle MainBundle { get; } = new NSBundle();
		public string BundlePath => AppContext.BaseDirectory.TrimEnd('/');
		public string PathForResource(string name, string ofType)
		{
			if (string.IsNullOrEmpty(name))
				return null;
			var path = Path.Combine(BundlePath, ofType == null ? name : name + "." + ofType);
			return File.Exists(path) ? path : null;
		}
	}

	public enum NSSearchPathDirectory : ulong { DocumentDirectory = 9, MusicDirectory = 13 }
	public enum NSSearchPathDomain : ulong { User = 1 }

	public static class NSSearchPath
	{
		public static string[] GetDirectories(NSSearchPathDirectory kind, NSSearchPathDomain domain, bool expandTilde = true)
		{
			// This gives the user's folders on the host machine, whereas iOS returns the app's own
			// sandbox Documents or Music folder.
			var folder = kind == NSSearchPathDirectory.MusicDirectory ? Environment.SpecialFolder.MyMusic : Environment.SpecialFolder.Personal;
			var path = Environment.GetFolderPath(folder);
			if (string.IsNullOrEmpty(path))
				path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Music");
			return new[] { path };
		}
	}

	public class NSNotification : NSObject
	{
		public NSNotification(NSString name, NSObject obj, NSDictionary userInfo) { Name = name; Object = obj; UserInfo = userInfo; }
		public NSString Name { get; }
		public NSObject Object { get; }
		public NSDictionary UserInfo { get; }
	}

	public class NSNotificationCenter : NSObject
	{
		readonly List<(NSString name, Action<NSNotification> handler)> observers = new List<(NSString, Action<NSNotification>)>();
		public static NSNotificationCenter DefaultCenter { get; } = new NSNotificationCenter();

		/// <summary>
		/// fromObject is ignored, so every post of the name reaches the handler, whereas the real
		/// center delivers only posts from that object when one is given. The returned token is a
		/// new empty NSObject that is not linked to the observer.
		/// </summary>
		public NSObject AddObserver(NSString aName, Action<NSNotification> notify, NSObject fromObject = null)
		{
			lock (observers)
				observers.Add((aName, notify));
			return new NSObject();
		}

		public void PostNotificationName(string aName, NSObject anObject, NSDictionary aUserInfo)
		{
			var notification = new NSNotification(new NSString(aName), anObject, aUserInfo);
			List<Action<NSNotification>> handlers;
			lock (observers)
				handlers = observers.Where(o => o.name == null || o.name.ToString() == aName).Select(o => o.handler).ToList();
			foreach (var handler in handlers)
				handler(notification);
		}
	}

	public class NSOperationQueue : NSObject
	{
		public static NSOperationQueue MainQueue { get; } = new NSOperationQueue();
		public void AddOperation(Action operation) => UIKit.MainLoop.Post(operation);
	}

	public class NSDate : NSObject
	{
		static readonly DateTime reference = new DateTime(2001, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		public NSDate(double secondsSinceReferenceDate) { SecondsSinceReferenceDate = secondsSinceReferenceDate; }
		public double SecondsSinceReferenceDate { get; }
		public static NSDate Now => (NSDate)DateTime.UtcNow;
		public static NSDate FromTimeIntervalSinceNow(double secs) => new NSDate(Now.SecondsSinceReferenceDate + secs);
		public static explicit operator DateTime(NSDate d) => reference.AddSeconds(d.SecondsSinceReferenceDate);
		public static explicit operator NSDate(DateTime d) => new NSDate((d.ToUniversalTime() - reference).TotalSeconds);
	}

	[Flags]
	public enum NSCalendarUnit : ulong { Year = 4, Month = 8, Day = 16, Hour = 32, Minute = 64, Second = 128 }

	public class NSDateComponents : NSObject
	{
		public nint Year { get; set; }
		public nint Month { get; set; }
		public nint Day { get; set; }
		public nint Hour { get; set; }
		public nint Minute { get; set; }
		public nint Second { get; set; }
	}

	public class NSCalendar : NSObject
	{
		public static NSCalendar CurrentCalendar { get; } = new NSCalendar();
		public NSDateComponents Components(NSCalendarUnit unitFlags, NSDate date)
		{
			var d = ((DateTime)date).ToLocalTime();
			var c = new NSDateComponents();
			if (unitFlags.HasFlag(NSCalendarUnit.Year)) c.Year = d.Year;
			if (unitFlags.HasFlag(NSCalendarUnit.Month)) c.Month = d.Month;
			if (unitFlags.HasFlag(NSCalendarUnit.Day)) c.Day = d.Day;
			if (unitFlags.HasFlag(NSCalendarUnit.Hour)) c.Hour = d.Hour;
			if (unitFlags.HasFlag(NSCalendarUnit.Minute)) c.Minute = d.Minute;
			if (unitFlags.HasFlag(NSCalendarUnit.Second)) c.Second = d.Second;
			return c;
		}
	}

	public class NSRunLoop : NSObject
	{
		public static NSRunLoop Main { get; } = new NSRunLoop();
		public static NSRunLoop Current => Main;
		/// <summary>Runs the main loop's due work on the calling thread until the date.</summary>
		public void RunUntil(NSDate date) => UIKit.MainLoop.RunUntil((DateTime)date);
	}
}
