using System;
using System.Collections.Generic;
using Shared.IOS.TBL;
using Xunit;

namespace Shared.Tests
{
	public class SeekBarTests
	{
		[Fact]
		public void HorizontalSeekBarReportsValueUnderFingerClampsAndHoldsOffProgressWhileTouched()
		{
			var page = TestApp.Start();
			// track = Width - ThumbRadius(9) = 200 points for 0..Max
			var bar = new HorizontalSeekBar { X = 10, Y = 100, Width = 209, Height = 40, Max = 50, SleepTime = 10000 };
			page.AddChidren(bar);
			var values = new List<int>();
			bar.ProgressChanged = (v, p) => values.Add(p);

			// Down is at (30 − 10) / 4 = 5 and up at (110 − 10) / 4 = 25, at four points per unit.
			TestApp.Drag(30, 120, 110, 120);
			Assert.Equal(new[] { 5, 25 }, values); // the moves wait SleepTime; down and up report
			Assert.Equal(25, bar.Progress);

			// A drag far past the right end clamps to Max.
			TestApp.Drag(110, 120, 400, 120);
			Assert.Equal(50, values[^1]);
			bar.Progress = 10; // within DelayTime of the touch: ignored
			Assert.Equal(50, bar.Progress);
			// Waits out DelayTime, after which setting Progress takes effect.
			TestApp.Run(0.15);
			bar.Progress = 10;
			Assert.Equal(10, bar.Progress);
		}

		[Fact]
		public void VerticalSeekBarTopIsMaxAndReportsOnRelease()
		{
			var page = TestApp.Start();
			// track = Height - thumb(24) = 200 points, top = Max
			var bar = new VerticalSeekBar { X = 10, Y = 100, Width = 40, Height = 224, Max = 200, SleepTime = 10000 };
			page.AddChidren(bar);
			Assert.Equal(0, bar.Progress);
			var values = new List<int>();
			bar.ProgressChanged = (v, p) => values.Add(p);

			// The down doesn't report; only the release does.
			TestApp.Drag(30, 250, 30, 150);
			Assert.Equal(new[] { 150 }, values);
			Assert.Equal(150, bar.Progress);

			TestApp.Drag(30, 150, 30, 20);
			Assert.Equal(200, values[^1]);
			bar.Progress = 60; // within DelayTime of the touch: ignored
			Assert.Equal(200, bar.Progress);
			TestApp.Run(0.15);
			bar.Progress = 60;
			Assert.Equal(60, bar.Progress);
			// Clamped to Max.
			bar.Progress = 500;
			Assert.Equal(200, bar.Progress);
		}

		/// <summary>
		/// Any other kind, "Arc" included, gives the arc bar.
		/// </summary>
		static BaseSeekBar Create(string kind) => kind switch
		{
			"Curtain" => new CurtainSeekBar(),
			"DiyImage" => new DiyImageSeekBar(),
			"CurtainRoll" => new CurtainRollSeekBar(),
			"DiyImageVertical" => new DiyImageVerticalSeekBar(),
			"Wave" => new WaveSeekBar(),
			_ => new ArcScaleSeekBar(),
		};

		/// <summary>The bar at (50,100) 200x200, values 10..110.</summary>
		static dynamic AddBar(string kind, ViewGroup parent = null)
		{
			// dynamic, so the kind-specific members set here and in the tests bind at run time.
			dynamic bar = Create(kind);
			bar.X = 50;
			bar.Y = 100;
			bar.Width = 200;
			bar.Height = 200;
			bar.MinValue = 10;
			bar.MaxValue = 110;
			(parent ?? TestApp.Start()).AddChidren((View)bar);
			return bar;
		}

		/// <summary>
		/// The columns are drag start, drag end, the expected value, and whether the bar throttles
		/// progress events.
		/// </summary>
		[Theory]
		[InlineData("Curtain", 100, 150, 200, 150, 85, false)]           // left = min
		[InlineData("DiyImage", 100, 150, 200, 150, 85, true)]
		[InlineData("CurtainRoll", 150, 250, 150, 150, 85, false)]       // top = max
		[InlineData("DiyImageVertical", 150, 250, 150, 150, 85, true)]
		[InlineData("Wave", 150, 250, 150, 150, 85, false)]
		[InlineData("Arc", 60, 200, 150, 110, 60, true)]                 // top centre = half of 270° from bottom-left
		public void TblSeekBarDragReportsValueUnderFinger(string kind, int x1, int y1, int x2, int y2, int expected, bool throttled)
		{
			// The range is 100 over 200 points, so 2 points per unit. Across, x 200 gives (200 −
			// 50) / 2 + 10 = 85; upward, y 150 gives (300 − 150) / 2 + 10 = 85.
			var bar = AddBar(kind);
			// stopped starts at −1, so a missing stop event fails the check.
			int started = 0, stopped = -1;
			var changed = new List<int>();
			bar.OnStartTrackingTouchEvent = new EventHandler<bool>((s, e) => started++);
			bar.OnProgressChangedEvent = new EventHandler<int>((s, p) => changed.Add(p));
			bar.OnStopTrackingTouchEvent = new EventHandler<int>((s, p) => stopped = p);

			TestApp.Drag(x1, y1, x2, y2);

			Assert.Equal(1, started);
			Assert.Equal(expected, stopped);
			Assert.Equal(expected, changed[^1]);
			Assert.Equal(expected, (int)bar.Progress);
			// ProgressChangeDelayTime (300 ms) lets only the first change of a quick drag through, then the release
			if (throttled)
				Assert.Equal(2, changed.Count);
			else
				Assert.True(changed.Count > 2);
		}

		[Theory]
		[InlineData("DiyImage", 80, 200, 220, 200)]           // inner ends: left = min, right = max
		[InlineData("DiyImageVertical", 150, 270, 150, 130)]  // bottom = min, top = max
		public void DiyImageBarMeasuresInsideItsPadding(string kind, int minX, int minY, int maxX, int maxY)
		{
			var bar = AddBar(kind);
			// Padding 30 trims both ends: 80 to 220 across and 270 to 130 upward, 140 points for
			// 100 units. The middle, 150, gives (150 − 80) / 140 × 100 + 10 = 60.
			bar.SeekBarPadding = 30;
			var values = new List<int>();
			bar.OnStopTrackingTouchEvent = new EventHandler<int>((s, p) => values.Add(p));

			TestApp.Tap(minX, minY);
			TestApp.Tap(maxX, maxY);
			TestApp.Tap(150, 200);
			Assert.Equal(new[] { 10, 110, 60 }, values);
		}

		[Fact]
		public void ThrottledBarReportsEveryChangeWithoutDelayTime()
		{
			var bar = (DiyImageSeekBar)AddBar("DiyImage");
			// 0 turns the throttle off.
			bar.ProgressChangeDelayTime = 0;
			var changed = new List<int>();
			bar.OnProgressChangedEvent = (s, p) => changed.Add(p);

			// Two moves of 50 give 35, 60, 85, and the release repeats 85.
			TestApp.Drag(100, 150, 200, 150, steps: 2);
			Assert.Equal(new[] { 35, 60, 85, 85 }, changed);
		}

		[Fact]
		public void ArcGapSnapsToTheNearerEnd()
		{
			var bar = (ArcScaleSeekBar)AddBar("Arc");
			int stopped = -1;
			bar.OnStopTrackingTouchEvent = (s, p) => stopped = p;

			// The centre is (150, 200), and y 290 lies in the open gap at the bottom.
			TestApp.Tap(160, 290); // below the centre, right of it: in the gap near the end
			Assert.Equal(110, stopped);
			TestApp.Tap(140, 290); // left of it: near the start
			Assert.Equal(10, stopped);
		}

		[Fact]
		public void TblSeekBarClampsProgressAndPassesTouchesUpWhenNotClickable()
		{
			var layout = new FrameLayout();
			TestApp.Start().AddChidren(layout);
			var bar = (CurtainSeekBar)AddBar("Curtain", layout);
			bar.Progress = 500;
			Assert.Equal(110, bar.Progress);
			bar.Progress = -5;
			Assert.Equal(10, bar.Progress);
			bar.MinValue = 40; // the range moves over the progress
			Assert.Equal(40, bar.Progress);
			bar.MaxValue = 20; // below the minimum: ignored
			bar.Progress = 100;
			Assert.Equal(100, bar.Progress);

			// A bar that isn't clickable raises no events, and the touch goes on to the parent.
			bar.IsClickable = false;
			int events = 0, layoutDowns = 0;
			bar.OnStartTrackingTouchEvent = (s, e) => events++;
			bar.OnProgressChangedEvent = (s, p) => events++;
			bar.OnStopTrackingTouchEvent = (s, p) => events++;
			layout.MouseDownEventHandler = (s, e) => layoutDowns++;
			TestApp.Drag(100, 150, 120, 150);
			Assert.Equal(0, events);
			Assert.Equal(100, bar.Progress);
			Assert.Equal(1, layoutDowns);
		}

		[Fact]
		public void PickerWheelsTurnByDragAndTap()
		{
			var page = TestApp.Start();
			// three wheels 100 wide, rows 50 high, centre row at y 100..150 of the picker
			var picker = new UIPickerView { X = 0, Y = 100, Width = 300, Height = 250 };
			page.AddChidren(picker);
			picker.setNPicker(new List<string> { "a", "b", "c" }, new List<string> { "0", "1", "2", "3" }, new List<string> { "x", "y", "z" });
			var selected = new List<string>();
			picker.OnSelectChangeEvent = (i, j, k) => selected.Add($"{i}{j}{k}");

			// Two rows of 50 put the middle wheel at index 2.
			TestApp.Drag(150, 300, 150, 200);        // middle wheel up two rows
			// The centre row on screen is 200 to 250, so 275 is in the row below it: index 1.
			TestApp.Tap(250, 275);                   // last wheel: the row under the centre
			// A wheel that can't move raises no event.
			TestApp.Drag(50, 200, 50, 260);          // first wheel down one row: already at the first
			// Clamped to (2, 3, 2) without an event, so the next report is "132".
			picker.setCurrentItems(9, 9, 9);         // clamped to the last items
			TestApp.Drag(50, 200, 50, 260);
			Assert.Equal(new[] { "020", "021", "132" }, selected);
		}

		[Fact]
		public void LinkedPickerClampsSecondLevelAndIgnoresBadLists()
		{
			var page = TestApp.Start();
			var picker = new UIPickerView { X = 0, Y = 100, Width = 300, Height = 250 };
			page.AddChidren(picker);
			picker.setPicker(new List<string> { "A", "B" }, new List<List<string>> { new List<string> { "a1", "a2", "a3" }, new List<string> { "b1" } });
			picker.setPicker(new List<string> { "C" }, new List<List<string>>()); // counts differ: ignored
			picker.setNPicker(null, null, null);                                  // no first list: ignored
			var selected = new List<string>();
			picker.OnSelectChangeEvent = (i, j, k) => selected.Add($"{i}{j}{k}");

			// The centre row ends at 250, so 325 is two rows below it: index 2.
			TestApp.Tap(250, 325);                   // second wheel: two rows below the centre
			// 60 points counts as one row. "B" has one item, so the second wheel falls back to 0.
			TestApp.Drag(50, 260, 50, 200);          // first wheel to "B", which has one item
			Assert.Equal(new[] { "020", "100" }, selected);
		}

		[Fact]
		public void CoverFlowSelectsBySwipeAndSideTap()
		{
			var page = TestApp.Start();
			var flow = new UICoverFlowView { X = 0, Y = 100, Width = 300, Height = 200 };
			page.AddChidren(flow);
			for (int i = 0; i < 4; i++)
				flow.AddChidren(new ImageView());
			var selected = new List<int>();
			flow.OnSelectChangeEvent = i => selected.Add(i);

			// The spacing is 300 / 3 = 100.
			TestApp.Drag(200, 200, 100, 200);   // one spacing (width/3) to the left: next item
			TestApp.Tap(250, 200);              // the item on the right
			TestApp.Drag(250, 200, 50, 200);    // two to the left: held at the last one
			TestApp.Tap(50, 200);               // the item on the left
			// Setting PageIndex doesn't raise OnSelectChangeEvent, so the next report, 1, comes
			// from the tap.
			flow.PageIndex = 0;
			flow.PageIndex = 5;                 // beyond the items: ignored
			TestApp.Tap(250, 200);
			// Four items become three, and the last index is 2.
			flow.Remove(flow.GetChildren(3));
			TestApp.Drag(250, 200, 50, 200);    // held at the last one left
			Assert.Equal(new[] { 1, 2, 3, 2, 1, 2 }, selected);
		}

		[Fact]
		public void CoverFlowPagesTakeTheirSizeTapsAndSwipes()
		{
			var page = TestApp.Start();
			var flow = new UICoverFlowView { X = 0, Y = 100, Width = 300, Height = 200 };
			page.AddChidren(flow);
			int tapped = -1;
			for (int i = 0; i < 3; i++)
			{
				int index = i;
				var item = new ImageView { Width = 80, Height = 80 };
				item.MouseUpEventHandler = (s, e) => tapped = index;
				flow.AddChidren(item);
			}
			var selected = new List<int>();
			flow.OnSelectChangeEvent = i => selected.Add(i);

			// A tap on the page itself goes to the page and changes no selection.
			TestApp.Tap(150, 200);               // the middle page, 80x80 about the centre
			Assert.Equal(0, tapped);
			TestApp.Drag(170, 200, 60, 200);     // a swipe that starts on the page: the next one
			Assert.Equal(new[] { 1 }, selected);
			Assert.Equal(1, flow.PageIndex);
			TestApp.Tap(150, 200);
			Assert.Equal(1, tapped);
		}

		[Fact]
		public void GestureLockReportsDotsInOrder()
		{
			var page = TestApp.Start();
			// cells 100x100 from (0,100), dots at their centres, radius 30
			var lockView = new GestureLockView { X = 0, Y = 100, Width = 300, Height = 300 };
			page.AddChidren(lockView);
			var patterns = new List<string>();
			lockView.OnLockVerifyEvent = (s, n) => patterns.Add($"{s}/{n}");
			var native = (RENVETOGestureLockView)lockView.RealView;

			// Dots are numbered row by row from 0: (50,150) is 0, (150,150) is 1, (250,150) is 2,
			// (150,250) is 4 and (150,350) is 7.
			TestApp.Touch("down", 50, 150);
			TestApp.Touch("move", 150, 150);
			TestApp.Touch("move", 250, 150);
			TestApp.Touch("move", 150, 250);
			TestApp.Touch("move", 150, 150);   // dot 1 again: counted once
			TestApp.Touch("up", 150, 350);
			// The error status is set from outside, and the next touch clears it.
			lockView.showCorrectStatus(false);
			Assert.True(native.ShowErrorStatus);

			TestApp.Drag(5, 105, 95, 105);     // along the edge, off every dot
			Assert.False(native.ShowErrorStatus);
			// The drag that touched no dot reports no pattern.
			Assert.Equal(new[] { "01247/5" }, patterns);
		}
	}
}
