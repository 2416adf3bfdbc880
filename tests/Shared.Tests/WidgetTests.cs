/*
 * Drives the library's widgets through the running test app and checks the UIKit views they build.
 * Find searches a view tree for a native view of a given type, and taps go through TestApp in
 * window coordinates. RunUntil waits for timed changes such as sheets closing, loaders finishing
 * and tips hiding. Each test begins with TestApp.Start so the page is empty, and some write
 * temporary PNG files with SkiaSharp and delete them in finally blocks.
 */
using System;
using System.IO;
using System.Linq;
using CoreGraphics;
using Foundation;
using SkiaSharp;
using UIKit;
using Xunit;

namespace Shared.Tests
{
	public class WidgetTests
	{
		/// <summary>
		/// Searches depth-first, parent before children. It returns root itself when root is a T
		/// that passes match (or match is null), else the first hit among its subviews in order,
		/// else null. Select is lazy, so FirstOrDefault stops after the first subtree that matches.
		/// </summary>
		static T Find<T>(UIView root, Func<T, bool> match = null) where T : UIView
		{
			if (root is T t && (match == null || match(t)))
				return t;
			return root.Subviews.Select(v => Find(v, match)).FirstOrDefault(v => v != null);
		}

		/// <summary>
		/// Encodes the UIImage to PNG and decodes it with SkiaSharp to read one pixel.
		/// </summary>
		static SKColor PixelOf(UIImage image, int x, int y) => SKBitmap.Decode(image.AsPNG().ToArray()).GetPixel(x, y);

		[Fact]
		public void SpinnerTapOpensSheetAndPickingARowSetsText()
		{
			var page = TestApp.Start();
			var spinner = new Spinner { X = 20, Y = 20, Width = 200, Height = 40, AdapterStr = new[] { "Low", "Mid", "High" } };
			page.AddChidren(spinner);
			// Setting CurrentRow also sets Text to the item at that row.
			spinner.CurrentRow = 1;
			Assert.Equal("Mid", spinner.Text);
			int picked = -1;
			spinner.SelectedItemChanged = (v, row) => picked = row;

			// (100,40) falls inside the spinner's frame of x 20..220 and y 20..60.
			TestApp.Tap(100, 40);
			var sheet = Find<UIScrollView>(Application.RootFrameLayout);
			Assert.Equal(0, (int)sheet.Frame.Y);
			var high = Find<UIButton>(sheet, b => b.CurrentTitle == "High");
			// The button's frame is in the sheet's coordinates. It serves as a window y only
			// because the sheet's y was checked to be 0, and +20 lands inside the row.
			TestApp.Tap(100, (double)(high.Frame.Y + 20));

			Assert.Equal(2, picked);
			Assert.Equal(2, spinner.CurrentRow);
			Assert.Equal("High", spinner.Text);
			// The sheet removes itself after the pick, within RunUntil's default 5 seconds.
			Assert.True(TestApp.RunUntil(() => sheet.Superview == null));
		}

		[Fact]
		public void SpinnerIgnoresRowsOutOfRangeAndOpensNothingWithoutItems()
		{
			var page = TestApp.Start();
			var spinner = new Spinner { X = 20, Y = 20, Width = 200, Height = 40, AdapterStr = new[] { "A", "B" } };
			page.AddChidren(spinner);
			spinner.CurrentRow = 1;
			// With two items, row 2 is past the end and -1 is before the start; both are ignored,
			// so row 1 and its text stay.
			spinner.CurrentRow = 2;
			spinner.CurrentRow = -1;
			Assert.Equal(1, spinner.CurrentRow);
			Assert.Equal("B", spinner.Text);

			// With no items a tap must open no sheet, so the root's subview count stays the same.
			spinner.AdapterStr = new string[0];
			var before = Application.RootFrameLayout.Subviews.Length;
			TestApp.Tap(100, 40);
			Assert.Equal(before, Application.RootFrameLayout.Subviews.Length);
		}

		[Fact]
		public void DateAndTimeViewsReadBackThePickedDate()
		{
			var page = TestApp.Start();
			var date = new DateView { Y = 0, Width = 300, Height = 200 };
			var time = new TimeView { Y = 220, Width = 300, Height = 200 };
			page.AddChidren(date);
			page.AddChidren(time);
			// The pickers are found in add order, so the date view's picker comes first and the
			// time view's second.
			var pickers = Application.RootFrameLayout.Subviews.OfType<UIDatePicker>().ToArray();
			Assert.Equal(new[] { UIDatePickerMode.Date, UIDatePickerMode.Time }, pickers.Select(p => p.Mode));

			var picked = new DateTime(2023, 2, 28, 23, 59, 30, DateTimeKind.Local);
			// Only the native pickers are set; the views' Year, Month, Day, Hour and Minute must
			// read back from them, and seconds are not checked.
			foreach (var p in pickers)
				p.SetDate((NSDate)picked, true);

			Assert.Equal(new[] { 2023, 2, 28 }, new[] { date.Year, date.Month, date.Day });
			Assert.Equal(new[] { 23, 59 }, new[] { time.Hour, time.Minute });
		}

		[Fact]
		public void ColorPickerReportsTheTouchedPixelAndIgnoresBlack()
		{
			var page = TestApp.Start();
			var path = Path.Combine(Path.GetTempPath(), "widgettests-colors-" + Guid.NewGuid().ToString("N") + ".png");
			try
			{
				// Builds a 100 by 100 black image with coloured top-left and bottom-right
				// quarters.
				using (var bitmap = new SKBitmap(100, 100))
				using (var canvas = new SKCanvas(bitmap))
				{
					canvas.Clear(SKColors.Black);
					using (var paint = new SKPaint { Color = new SKColor(200, 100, 50) })
						canvas.DrawRect(0, 0, 50, 50, paint);
					using (var paint = new SKPaint { Color = new SKColor(10, 20, 255) })
						canvas.DrawRect(50, 50, 50, 50, paint);
					File.WriteAllBytes(path, bitmap.Encode(SKEncodedImageFormat.Png, 100).ToArray());
				}
				var picker = new ColorPicker { X = 0, Y = 100, Width = 200, Height = 200, ColorImagePath = path };
				page.AddChidren(picker);
				byte[] color = null;
				picker.ColorChaged = (v, rgb) => color = rgb;

				// The picker is 200 by 200, twice the image, at y 100. The tap at (40,140) is
				// (40,40) in the view and (20,20) in the image, in the top-left quarter; (160,260)
				// maps to (80,80), in the bottom-right quarter.
				TestApp.Tap(40, 140);
				Assert.Equal(new byte[] { 200, 100, 50 }, color);
				TestApp.Tap(160, 260);
				Assert.Equal(new byte[] { 10, 20, 255 }, color);
				color = null;
				// These taps map to (80,20) and (20,80), both black, so ColorChaged is not called.
				TestApp.Tap(160, 140);
				TestApp.Tap(40, 260);
				Assert.Null(color);
			}
			finally
			{
				File.Delete(path);
			}
		}

		[Fact]
		public void GradientMaskViewDrawsItsColoursTopToBottomOnlyWhenShown()
		{
			var page = TestApp.Start();
			var mask = new GradientMaskView { X = 10, Y = 20, Width = 50, Height = 100, GradientColors = new uint[] { 0xFFFF0000, 0xFF0000FF } };
			page.AddChidren(mask);
			// The gradient is drawn by a nested GradientButton that takes the mask's frame.
			var button = Find<GradientMaskView.GradientButton>(Application.RootFrameLayout);
			Assert.Equal(new CGRect(10, 20, 50, 100), button.Frame);

			UIImage Render()
			{
				// Runs the button's own Draw into an offscreen image context of its size.
				UIGraphics.BeginImageContext(button.Bounds.Size);
				button.Draw(button.Bounds);
				var image = UIGraphics.GetImageFromCurrentImageContext();
				UIGraphics.EndImageContext();
				return image;
			}

			var shown = Render();
			var top = PixelOf(shown, 25, 0);
			var bottom = PixelOf(shown, 25, 99);
			// The top row should be near pure red and the bottom row near pure blue; the margin of
			// 15 allows for blending at the ends.
			Assert.True(top.Red > 240 && top.Blue < 15, top.ToString());
			Assert.True(bottom.Blue > 240 && bottom.Red < 15, bottom.ToString());

			// When hidden, the gradient draws nothing, so the middle pixel stays transparent.
			mask.IsShow = false;
			Assert.Equal(0, PixelOf(Render(), 25, 50).Alpha);
		}

		[Fact]
		public void LoadingShowsWithItsTextAndHides()
		{
			var page = TestApp.Start();
			var other = new Button { Width = 100, Height = 40 };
			var loading = new Loading();
			page.AddChidren(loading);
			page.AddChidren(other);
			// The text label is found by its grandparent's type name, and that grandparent is the
			// whole overlay.
			var label = Find<UILabel>(Application.RootFrameLayout, l => l.Superview?.Superview?.GetType().Name == "IosLoading");
			var overlay = label.Superview.Superview;
			Assert.True(overlay.Hidden);

			// Start unhides the overlay, moves it above the button added after it, and starts the
			// spinner with a default text.
			loading.Start();
			Assert.True(loading.CurStatus);
			Assert.False(overlay.Hidden);
			Assert.Same(overlay, Application.RootFrameLayout.Subviews.Last());
			Assert.True(Find<UIActivityIndicatorView>(overlay).IsAnimating);
			Assert.Equal("Loading......", label.Text);

			// 100 characters widen the text box to the page's 375 less 20 and centre it at 375/2 =
			// 187; a short text gives a box 120 wide.
			loading.Start(new string('x', 100));
			Assert.Equal(375 - 20, (int)label.Superview.Frame.Width);
			Assert.Equal(375 / 2, (int)label.Superview.Center.X);
			loading.Start("OK");
			Assert.Equal(120, (int)label.Superview.Frame.Width);

			// Hide also restores the default text.
			loading.Hide();
			Assert.False(loading.CurStatus);
			Assert.True(overlay.Hidden);
			Assert.False(Find<UIActivityIndicatorView>(overlay).IsAnimating);
			Assert.Equal("Loading......", label.Text);
		}

		[Fact]
		public void ProgressLoadingRunsToTheEndAndRemovesItself()
		{
			var page = TestApp.Start();
			var loading = new ProgressLoading { X = 100, Y = 100, Width = 60, Height = 60 };
			page.AddChidren(loading);
			float seen = 0;
			loading.StartLoading(100);
			// Keeps the highest progress seen, since the loader may finish and reset to 0 between
			// polls. The wait ends once progress passes 0.3 or the loader detaches; the next wait
			// then runs until it detaches.
			Assert.True(TestApp.RunUntil(() => (seen = Math.Max(seen, loading.Progress)) > 0.3f || loading.Parent == null));
			Assert.True(TestApp.RunUntil(() => loading.Parent == null));
			Assert.True(seen > 0.3f);
			Assert.Equal(0, loading.Progress);

			// With IsNeedRemove false, hiding resets progress but leaves the loader on the page.
			var kept = new ProgressLoading { Width = 60, Height = 60, IsNeedRemove = false };
			page.AddChidren(kept);
			kept.StartLoading(3000);
			Assert.True(TestApp.RunUntil(() => kept.Progress > 0));
			kept.HideLoading();
			TestApp.Run(0.2);
			Assert.Same(page, kept.Parent);
			Assert.Equal(0, kept.Progress);

			var hidden = new ProgressLoading { Width = 60, Height = 60 };
			page.AddChidren(hidden);
			hidden.StartLoading(3000);
			// Hiding right after starting detaches the loader at once, with no main loop run in
			// between.
			hidden.HideLoading();
			Assert.Null(hidden.Parent);
		}

		[Fact]
		public void DialogShowsCentredOverADimmingButtonAndCloses()
		{
			var page = TestApp.Start();
			var behind = new Button { Width = 375, Height = 667 };
			page.AddChidren(behind);
			int behindTaps = 0;
			behind.MouseUpEventHandler += (s, e) => behindTaps++;
			var dialog = new Dialog { Width = 200, Height = 100 };
			var ok = new Button { Width = 200, Height = 100 };
			int okTaps = 0;
			ok.MouseUpEventHandler += (s, e) => okTaps++;
			dialog.AddChidren(ok);
			// Before Show the page already holds three children: the full-page button and two more
			// from the dialog.
			Assert.Equal(3, page.ChildrenCount);

			dialog.Show();
			// Show centres the dialog: (375-200)/2 = 87 and (667-100)/2 = 283.
			Assert.Equal((375 - 200) / 2, dialog.X);
			Assert.Equal((667 - 100) / 2, dialog.Y);
			// (10,10) is outside the dialog but is caught by the dimming button rather than the
			// button behind; (187,333) is inside the dialog, on ok.
			TestApp.Tap(10, 10);
			TestApp.Tap(187, 333);
			Assert.Equal(0, behindTaps);
			Assert.Equal(1, okTaps);

			// Close removes the dialog's children from the page, so taps reach the button behind
			// again.
			dialog.Close();
			Assert.Equal(1, page.ChildrenCount);
			TestApp.Tap(187, 333);
			Assert.Equal(1, behindTaps);
		}

		[Fact]
		public void AlertReportsWhichButtonWasPressed()
		{
			TestApp.Start();
			bool? result = null;
			var alert = new Alert("Title", "Delete?", "Cancel", "OK") { ResultEventHandler = (a, ok) => result = ok };
			alert.Show();
			// UIAlertView.Current is the alert on screen; pressing the first button reports false
			// and clears Current.
			Assert.Equal(new[] { "Cancel", "OK" }, UIAlertView.Current.ButtonTitles);
			UIAlertView.Current.PressButton(0);
			Assert.False(result);
			Assert.Null(UIAlertView.Current);

			alert.Show();
			UIAlertView.Current.PressButton(1);
			Assert.True(result);

			// Dismissing without a press does not call ResultEventHandler.
			result = null;
			alert.Show();
			alert.Dismiss();
			Assert.Null(UIAlertView.Current);
			Assert.Null(result);

			// With a single button, pressing it reports true.
			var single = new Alert("Title", "Done", "OK") { ResultEventHandler = (a, ok) => result = ok };
			single.Show();
			UIAlertView.Current.PressButton(0);
			Assert.True(result);
		}

		[Fact]
		public void TipShowsTextBelowTheViewAndClosesAfterCloseTime()
		{
			var page = TestApp.Start();
			var target = new Button { X = 100, Y = 200, Width = 80, Height = 40 };
			page.AddChidren(target);
			var tip = new Tip { Text = "Hello", Direction = AMPopTipDirection.Down, CloseTime = 1, BackgroundColor = 0x80FF0000 };

			tip.Show(target);
			var pop = Find<AMPopTip>(Application.RootFrameLayout);
			// Down places the tip below the target, whose bottom is 200+40 = 240, centred on
			// 100+80/2 = 140; the ARGB alpha 0x80 becomes 128/255.
			Assert.Equal(240, (int)pop.Frame.Y);
			Assert.Equal(140, (int)pop.Center.X);
			Assert.Equal("Hello", Find<UILabel>(pop).Text);
			Assert.Equal(new UIColor(1, 0, 0, 128 / 255f), pop.PopoverColor);
			// With CloseTime 1 the tip is still shown at 0.5 s, then hides and leaves its
			// superview within 2 more seconds.
			TestApp.Run(0.5);
			Assert.True(pop.IsVisible);
			Assert.True(TestApp.RunUntil(() => !pop.IsVisible, 2));
			Assert.Null(pop.Superview);
		}

		[Fact]
		public void WebViewLoadHandsTheRequestToTheWebView()
		{
			var page = TestApp.Start();
			var web = new WebView { Width = 300, Height = 400 };
			page.AddChidren(web);
			web.Load("http://127.0.0.1/index.html");
			// Load must pass the URL string to the native web view's request unchanged.
			Assert.Equal("http://127.0.0.1/index.html", Find<UIWebView>(Application.RootFrameLayout).Request.Url.AbsoluteString);
		}
	}
}
