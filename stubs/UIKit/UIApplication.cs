// Stand-in for UIKit's application, window and view controllers, and for the iOS host that starts the app:
// UIApplication.Main creates the app and its delegate, launches it, then runs the main loop reading touches.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using CoreGraphics;
using Foundation;

namespace UIKit
{
	public enum UIApplicationState { Active, Inactive, Background }
	[Flags] public enum UIUserNotificationType : ulong { None = 0, Badge = 1, Sound = 2, Alert = 4 }
	[Flags] public enum UIRemoteNotificationType : ulong { None = 0, Badge = 1, Sound = 2, Alert = 4, NewsstandContentAvailability = 8 }
	public enum UIModalTransitionStyle { CoverVertical, FlipHorizontal, CrossDissolve, PartialCurl }

	public class UIUserNotificationSettings : NSObject
	{
		/// <summary>
		/// The categories are dropped and only the types are kept, unlike UIKit, whose settings
		/// also hold the categories.
		/// </summary>
		public static UIUserNotificationSettings GetSettingsForTypes(UIUserNotificationType types, NSSet categories) => new UIUserNotificationSettings { Types = types };
		public UIUserNotificationType Types { get; private set; }
	}

	public class UIApplication : UIResponder
	{
		public const nint BackgroundTaskInvalid = 0;
		public static readonly NSString LaunchOptionsLocationKey = new NSString("UIApplicationLaunchOptionsLocationKey");
		static UIApplication shared;
		nint lastTask;

		public static UIApplication SharedApplication => shared ?? (shared = new UIApplication());
		public UIApplicationDelegate Delegate { get; set; }
		public UIApplicationState ApplicationState { get; internal set; } = UIApplicationState.Inactive;
		public UIWindow KeyWindow { get; internal set; }
		public UIUserNotificationSettings CurrentUserNotificationSettings { get; private set; }
		public bool IsRegisteredForRemoteNotifications { get; private set; }
		readonly HashSet<nint> backgroundTasks = new HashSet<nint>();

		/// <summary>
		/// Stores the settings at once, with no prompt and no call to the delegate, unlike iOS,
		/// which asks the user and then reports the settings to the app delegate.
		/// </summary>
		public void RegisterUserNotificationSettings(UIUserNotificationSettings settings) => CurrentUserNotificationSettings = settings;
		/// <summary>
		/// Only sets the flag: the delegate's RegisteredForRemoteNotifications is never called with
		/// a device token, unlike iOS, which reports the token to it.
		/// </summary>
		public void RegisterForRemoteNotifications() => IsRegisteredForRemoteNotifications = true;
		public void RegisterForRemoteNotificationTypes(UIRemoteNotificationType types) => IsRegisteredForRemoteNotifications = true;
		/// <summary>
		/// The expiration handler is ignored and never called, unlike iOS, which calls it when the
		/// background time runs out.
		/// </summary>
		public nint BeginBackgroundTask(Action expirationHandler)
		{
			backgroundTasks.Add(++lastTask);
			return lastTask;
		}
		public void EndBackgroundTask(nint taskId) => backgroundTasks.Remove(taskId);

		/// <summary>
		/// The host: creates the application and the named delegate, launches it, then runs the main loop, which reads
		/// touch lines ("down X Y", "move X Y", "up X Y", in screen points) from standard input until it ends.
		/// </summary>
		public static void Main(string[] args, string principalClassName, string delegateClassName)
		{
			// principalClassName is ignored and the app is always the shared UIApplication, unlike
			// UIKit, which creates the named application class.
			var app = Launch(delegateClassName);
			var input = Console.In;
			var ended = false;
			var reader = new Thread(() =>
			{
				string line;
				while ((line = input.ReadLine()) != null)
				{
					var l = line;
					MainLoop.Post(() => app.KeyWindow?.SendTouchLine(l));
				}
				ended = true;
				MainLoop.Wake();
			}) { IsBackground = true };
			reader.Start();
			MainLoop.Run(() => ended, true);
			app.ApplicationState = UIApplicationState.Background;
			app.Delegate?.WillTerminate(app);
		}

		/// <summary>The host's launch: the same steps Main takes before its loop (tests launch the app with it).</summary>
		public static UIApplication Launch(string delegateClassName, NSDictionary launchOptions = null)
		{
			var app = SharedApplication;
			// the phone's Documents and Music folders always exist
			Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.DoNotVerify));
			Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.MyMusic, Environment.SpecialFolderOption.DoNotVerify));
			var type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(delegateClassName, false) ?? a.GetTypes().FirstOrDefault(t => t.Name == delegateClassName)).FirstOrDefault(t => t != null);
			if (type == null)
				throw new ArgumentException("No app delegate class " + delegateClassName);
			app.Delegate = (UIApplicationDelegate)Activator.CreateInstance(type);
			app.Delegate.FinishedLaunching(app, launchOptions);
			app.ApplicationState = UIApplicationState.Active;
			app.Delegate.OnActivated(app);
			return app;
		}
	}

	public class UIApplicationDelegate : UIResponder
	{
		public virtual UIWindow Window { get; set; }
		public virtual bool FinishedLaunching(UIApplication application, NSDictionary launchOptions) => true;
		public virtual void OnResignActivation(UIApplication application) { }
		public virtual void DidEnterBackground(UIApplication application) { }
		public virtual void WillEnterForeground(UIApplication application) { }
		public virtual void OnActivated(UIApplication application) { }
		public virtual void WillTerminate(UIApplication application) { }
		public virtual void RegisteredForRemoteNotifications(UIApplication application, NSData deviceToken) { }
	}

	/// <summary>The window hit-tests touches and delivers them to the view found, its gesture recognizers and scroll views.</summary>
	public class UIWindow : UIView
	{
		internal static UIResponder FirstResponder;
		UITouch touch;
		UIEvent touchEvent;
		CGPoint start;
		List<UIGestureRecognizer> touchRecognizers = new List<UIGestureRecognizer>();
		UIScrollView dragging;
		bool cancelled;
		UIViewController rootViewController;

		public UIWindow(CGRect frame) : base(frame) { }

		public UIViewController RootViewController
		{
			get => rootViewController;
			set
			{
				rootViewController?.View.RemoveFromSuperview();
				rootViewController = value;
				if (value != null)
				{
					var view = value.View;
					view.Frame = Bounds;
					AddSubview(view);
				}
			}
		}

		public void MakeKeyAndVisible()
		{
			UIApplication.SharedApplication.KeyWindow = this;
			Hidden = false;
		}

		/// <summary>A host's touch line: "down X Y", "move X Y" or "up X Y".</summary>
		public void SendTouchLine(string line)
		{
			var parts = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length != 3 || !double.TryParse(parts[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var x)
				|| !double.TryParse(parts[2], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var y))
				return;
			var phase = parts[0] switch { "down" => UITouchPhase.Began, "move" => UITouchPhase.Moved, "up" => UITouchPhase.Ended, _ => (UITouchPhase?)null };
			if (phase != null)
				SendTouch(phase.Value, new CGPoint(x, y));
		}

		/// <summary>Delivers one touch phase at a point of the window (screen points).</summary>
		public void SendTouch(UITouchPhase phase, CGPoint point)
		{
			if (phase == UITouchPhase.Began)
			{
				var view = HitTest(point, null);
				if (view == null)
					return;
				touch = new UITouch { View = view, Window = this, windowPoint = point, previousWindowPoint = point, Phase = phase };
				touchEvent = new UIEvent(touch);
				start = point;
				dragging = null;
				cancelled = false;
				touchRecognizers = new List<UIGestureRecognizer>();
				// A button's own tap wins over a tap recognizer on a view around it.
				for (var v = view; v != null; v = v.Superview)
					touchRecognizers.AddRange(v.GestureRecognizers.Where(r => r.Enabled && !(v != view && view is UIButton && r is UITapGestureRecognizer)));
				foreach (var r in touchRecognizers)
					r.Touch(phase, point, start);
				view.TouchesBegan(new NSSet(touch), touchEvent);
				return;
			}
			if (touch == null)
				return;
			touch.previousWindowPoint = touch.windowPoint;
			touch.windowPoint = point;
			touch.Phase = phase;
			var set = new NSSet(touch);
			var recognized = touchRecognizers.Any(r => r.Recognizing);
			if (phase == UITouchPhase.Moved && dragging == null && !recognized)
			{
				dragging = FindScrollView(touch.View, point.X - start.X, point.Y - start.Y);
				if (dragging != null)
				{
					CancelTouch();
					dragging.BeginDragging(touch);
				}
			}
			if (dragging != null)
			{
				if (phase == UITouchPhase.Moved)
					dragging.Drag(touch);
				else
					dragging.EndDragging(touch);
			}
			else
			{
				foreach (var r in touchRecognizers)
					r.Touch(phase, point, start);
				if (!cancelled)
				{
					if (phase == UITouchPhase.Moved)
						touch.View.TouchesMoved(set, touchEvent);
					else
					{
						touch.View.TouchesEnded(set, touchEvent);
						// Any view that can become first responder takes it on touch-up here,
						// unlike UIKit, where the window does not do this and a view such as a
						// text field takes it itself.
						if (touch.View.CanBecomeFirstResponder && touch.View.UserInteractionEnabled)
							touch.View.BecomeFirstResponder();
					}
				}
			}
			if (phase == UITouchPhase.Ended)
				touch = null;
		}

		internal void RecognizerBegan(UIGestureRecognizer recognizer)
		{
			if (touch != null && recognizer.CancelsTouchesInView)
				CancelTouch();
		}

		void CancelTouch()
		{
			if (cancelled || touch == null)
				return;
			cancelled = true;
			var phase = touch.Phase;
			touch.Phase = UITouchPhase.Cancelled;
			touch.View.TouchesCancelled(new NSSet(touch), touchEvent);
			touch.Phase = phase;
		}

		// The innermost scroll view that can scroll the way the finger moved, once it moved more than 10 points.
		static UIScrollView FindScrollView(UIView view, nfloat dx, nfloat dy)
		{
			if (Math.Abs((double)dx) <= 10 && Math.Abs((double)dy) <= 10)
				return null;
			var horizontal = Math.Abs((double)dx) > Math.Abs((double)dy);
			for (var v = view; v != null; v = v.Superview)
				if (v is UIScrollView s && s.ScrollEnabled && s.UserInteractionEnabled && (horizontal ? s.CanScrollHorizontally : s.CanScrollVertically))
					return s;
			return null;
		}
	}

	public class UIViewController : UIResponder
	{
		UIView view;
		public UIViewController() { }

		public UIView View
		{
			get
			{
				if (view == null)
				{
					LoadView();
					if (view == null)
						View = new UIView(UIScreen.MainScreen.Bounds);
					ViewDidLoad();
				}
				return view;
			}
			set
			{
				view = value;
				if (value != null)
					value.viewController = this;
			}
		}

		public virtual void LoadView() { }
		public virtual void ViewDidLoad() { }
		public virtual void DidReceiveMemoryWarning() { }
		public override UIResponder NextResponder => view?.Superview;
		public UIViewController PresentedViewController { get; private set; }
		public UIViewController PresentingViewController { get; private set; }
		public UIModalTransitionStyle ModalTransitionStyle { get; set; }

		public virtual void PresentViewController(UIViewController viewControllerToPresent, bool animated, Action completionHandler)
		{
			PresentedViewController = viewControllerToPresent;
			viewControllerToPresent.PresentingViewController = this;
			var window = UIApplication.SharedApplication.KeyWindow;
			if (window != null)
			{
				viewControllerToPresent.View.Frame = window.Bounds;
				window.AddSubview(viewControllerToPresent.View);
			}
			if (completionHandler != null)
				MainLoop.Post(completionHandler);
		}

		public void PresentModalViewController(UIViewController modalViewController, bool animated) => PresentViewController(modalViewController, animated, null);

		public virtual void DismissViewController(bool animated, Action completionHandler)
		{
			var presenting = PresentingViewController ?? this;
			var presented = presenting.PresentedViewController;
			if (presented != null)
			{
				presented.view?.RemoveFromSuperview();
				presented.PresentingViewController = null;
				presenting.PresentedViewController = null;
			}
			if (completionHandler != null)
				MainLoop.Post(completionHandler);
		}

		public void DismissModalViewController(bool animated) => DismissViewController(animated, null);
	}

	public class UINavigationController : UIViewController
	{
		readonly List<UIViewController> stack = new List<UIViewController>();
		public UINavigationController() { }
		public UINavigationController(UIViewController rootViewController) { PushViewController(rootViewController, false); }
		public UIViewController TopViewController => stack.LastOrDefault();
		public UIViewController VisibleViewController => PresentedViewController ?? TopViewController;
		public virtual void PushViewController(UIViewController viewController, bool animated)
		{
			// Each pushed view is added over the earlier ones, which stay subviews, and animated
			// is ignored, unlike UIKit, which takes the covered view out of the hierarchy.
			stack.Add(viewController);
			View.AddSubview(viewController.View);
		}
	}

	public class UITabBarController : UIViewController
	{
		/// <summary>
		/// A plain property: setting it shows nothing and checks nothing, unlike UIKit, which
		/// switches to that tab's view.
		/// </summary>
		public UIViewController SelectedViewController { get; set; }
	}
}
