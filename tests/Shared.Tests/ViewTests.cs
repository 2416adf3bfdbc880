/*
 * Exercises the library's view layer through the running test app. Each test calls TestApp.Start
 * to get an empty main page, adds FrameLayout-based controls, then checks both the control's
 * properties and the native UIView it placed on Application.RootFrameLayout. Touches go in window
 * coordinates through TestApp.Tap, Drag and Touch. Timed behaviour such as animations and long
 * presses is advanced by running the main loop with TestApp.Run or RunUntil. All tests share one
 * app and one page, so each depends on Start clearing the page first.
 */
using System;
using System.IO;
using System.Linq;
using CoreAnimation;
using CoreGraphics;
using SkiaSharp;
using UIKit;
using Xunit;

namespace Shared.Tests
{
    public class ViewTests
    {
        /// <summary>The UIView a control put last on the main page.</summary>
        internal static UIView LastOnPage() => Application.RootFrameLayout.Subviews.Last();

        /// <summary>
        /// Writes a solid-colour PNG of the given pixel size into dir, creating dir if needed, and
        /// returns its full path, so tests get real image files whose size they can check after
        /// loading.
        /// </summary>
        internal static string WritePng(string dir, string name, int width, int height, SKColor color)
        {
            Directory.CreateDirectory(dir);
            using var bitmap = new SKBitmap(width, height);
            bitmap.Erase(color);
            using var data = SKImage.FromBitmap(bitmap).Encode(SKEncodedImageFormat.Png, 100);
            var path = Path.Combine(dir, name);
            File.WriteAllBytes(path, data.ToArray());
            return path;
        }

        [Fact]
        public void FrameLayoutOnPageTakesItsPlaceAndGetsTouches()
        {
            var page = TestApp.Start();
            var frame = new FrameLayout { X = 20, Y = 30, Width = 100, Height = 80 };
            page.AddChidren(frame);
            var events = "";
            frame.MouseDownEventHandler = (s, e) => events += $"down {e.X},{e.Y} ";
            frame.MouseMoveEventHandler = (s, e) => events += $"move {e.X},{e.Y} ";
            frame.MouseUpEventHandler = (s, e) => events += $"up {e.X},{e.Y}";

            // The native view takes the control's X, Y, Width and Height unchanged as its frame.
            Assert.Equal(new CGRect(20, 30, 100, 80), LastOnPage().Frame);
            // With one step the drag sends down at (25,40), one move at (31,43) and up at (31,43);
            // handlers get coordinates relative to the frame, so 25-20 = 5 and 40-30 = 10 give
            // "down 5,10".
            TestApp.Drag(25, 40, 31, 43, steps: 1);
            Assert.Equal("down 5,10 move 11,13 up 11,13", events);

            events = "";
            // x 130 lies past the frame's right edge at 20+100 = 120, so no handler runs.
            TestApp.Tap(130, 40);
            Assert.Equal("", events);
        }

        [Fact]
        public void MatchParentBeforeAndAfterAttachingAndSizeChange()
        {
            var page = TestApp.Start();
            var group = new FrameLayout { Width = 200, Height = 150 };
            var child = new FrameLayout { Height = 40 };
            group.AddChidren(child);
            // While the group is not on the page, a width left unset reads as the MatchParent
            // value itself rather than a resolved size.
            Assert.Equal(LayoutParams.MatchParent, child.Width);

            page.AddChidren(group);
            // Attaching the group resolves the child's width to the group's 200, while its
            // explicit height of 40 stays.
            Assert.Equal(200, child.Width);
            Assert.Equal(40, child.Height);

            Size changed = null;
            child.SizeChangeEventHandler = (s, size) => changed = size;
            // Switching to MatchParent after attaching resolves at once to the group's 150 and
            // raises SizeChangeEventHandler with 200 by 150.
            child.Height = LayoutParams.MatchParent;
            Assert.Equal(150, child.Height);
            Assert.Equal(200, changed.Width);
            Assert.Equal(150, changed.Height);

            changed = null;
            // Setting the height the view already has raises no size change.
            child.Height = 150;
            Assert.Null(changed);

            var full = new FrameLayout();
            page.AddChidren(full);
            // A FrameLayout with no size fills the whole main page, which the test expects to be
            // 375 by 667.
            Assert.Equal(new CGRect(0, 0, 375, 667), LastOnPage().Frame);
        }

        [Fact]
        public void GravityPlacesTheViewInItsParent()
        {
            var page = TestApp.Start();
            var group = new FrameLayout { Width = 200, Height = 100 };
            var centered = new FrameLayout { Width = 50, Height = 20, Gravity = Gravity.Center };
            group.AddChidren(centered);
            page.AddChidren(group);
            // Center puts the child at ((200-50)/2, (100-20)/2) = (75, 40).
            Assert.Equal((75, 40), (centered.X, centered.Y));

            centered.Gravity = Gravity.BottomRight;
            // BottomRight gives (200-50, 100-20) = (150, 80); CenterHorizontal then recentres only
            // X and leaves Y at 80.
            Assert.Equal((150, 80), (centered.X, centered.Y));
            centered.Gravity = Gravity.CenterHorizontal;
            Assert.Equal((75, 80), (centered.X, centered.Y));
        }

        [Fact]
        public void ColourCornersBorderRotationShadowAndVisibility()
        {
            var page = TestApp.Start();
            var view = new FrameLayout { X = 10, Y = 10, Width = 100, Height = 100, BackgroundColor = 0x80FF4020, BorderWidth = 2, BorderColor = 0xFF00FF00 };
            page.AddChidren(view);
            var ui = LastOnPage();

            // The colour is read as ARGB: alpha 0x80, then red FF, green 40, blue 20. The border
            // colour's components come back as RGBA.
            Assert.Equal(UIColor.FromRGBA(0xFF, 0x40, 0x20, 0x80), ui.BackgroundColor);
            Assert.Equal(2, (double)ui.Layer.BorderWidth);
            Assert.Equal(new nfloat[] { 0, 1, 0, 1 }, ui.Layer.BorderColor.Components);

            // Setting a radius must keep the border already set.
            view.Radius = 12;
            Assert.Equal(12, (double)ui.Layer.CornerRadius);
            Assert.Equal(2, (double)ui.Layer.BorderWidth);
            Assert.Equal(new nfloat[] { 0, 1, 0, 1 }, ui.Layer.BorderColor.Components);

            // The mask 1 | 8 selects the top-left and bottom-right corners, as the asserted
            // CACornerMask shows.
            view.SetCornerWithSameRadius(8, 1 | 8);
            Assert.Equal(8, (double)ui.Layer.CornerRadius);
            Assert.Equal(CACornerMask.MinXMinYCorner | CACornerMask.MaxXMaxYCorner, ui.Layer.MaskedCorners);

            // A 270-degree rotation puts sin 270° = -1 in the transform's yx term.
            view.SetRotation(270);
            Assert.Equal(-1, (double)ui.Transform.yx, 5);
            // A shadow needs the view unclipped, since clipping to bounds would hide it; removing
            // the shadow turns clipping back on.
            view.SetViewShadow(true, 4);
            Assert.Equal(new CGSize(0, 4), ui.Layer.ShadowOffset);
            Assert.False(ui.ClipsToBounds);
            view.SetViewShadow(false);
            Assert.True(ui.ClipsToBounds);

            var taps = 0;
            view.MouseUpEventHandler = (s, e) => taps++;
            // The tap at (50,50) lies inside the view's frame, so only visibility decides whether
            // the up handler runs.
            view.Visible = false;
            TestApp.Tap(50, 50);
            Assert.Equal(0, taps);
            view.Visible = true;
            TestApp.Tap(50, 50);
            Assert.Equal(1, taps);
        }

        [Fact]
        public void AnimateMovesBackAndRotationKeepsTurning()
        {
            var page = TestApp.Start();
            var view = new FrameLayout { X = 10, Y = 100, Width = 50, Height = 50 };
            page.AddChidren(view);
            var ui = LastOnPage();

            view.Animate = Animate.DownToUp;
            Assert.Equal(new CGRect(10, 100, 50, 50), ui.Frame);

            view.Animate = Animate.Rotation;
            // Rotation starts a quarter turn in (yx = sin 90° = 1); after about four seconds of
            // main loop it has reached a half turn (xx = cos 180° = -1).
            Assert.Equal(1, (double)ui.Transform.yx, 5);
            TestApp.Run(4.1);
            Assert.Equal(-1, (double)ui.Transform.xx, 5);
        }

        [Fact]
        public void OrderTagsAndChildren()
        {
            var page = TestApp.Start();
            var group = new FrameLayout { Width = 200, Height = 200 };
            page.AddChidren(group);
            var a = new FrameLayout { Width = 50, Height = 50, Tag = 7 };
            var b = new FrameLayout { Width = 50, Height = 50, Tag = "b" };
            var c = new TextView { X = 120, Width = 50, Height = 50 };
            group.AddChidren(a);
            group.AddChidren(b);
            group.AddChidren(c);
            var hit = "";
            a.MouseDownEventHandler = (s, e) => hit = "a";
            b.MouseDownEventHandler = (s, e) => hit = "b";

            // a and b overlap at the group's top-left corner, so a tap at (10,10) reaches
            // whichever one is in front.
            b.BringToFront();
            TestApp.Tap(10, 10);
            Assert.Equal("b", hit);
            b.SendToBack();
            a.BringToFront();
            TestApp.Tap(10, 10);
            Assert.Equal("a", hit);

            // A second AddTag with the same key replaces the first value. RemoveTag drops one key,
            // ClearTag drops all of them, and a key never added reads as null.
            a.AddTag("k", 1);
            a.AddTag("k", 2);
            a.AddTag("n", 3);
            Assert.Equal(2, a.GetTagByKey("k"));
            a.RemoveTag("k");
            Assert.Null(a.GetTagByKey("k"));
            a.ClearTag();
            Assert.Null(a.GetTagByKey("n"));
            Assert.Null(b.GetTagByKey("x"));

            // Indexes follow add order; 3 is one past the last of three children and -1 is before
            // the first, and both give null.
            Assert.Same(b, group.GetChildren(1));
            Assert.Null(group.GetChildren(3));
            Assert.Null(group.GetChildren(-1));
            // Removing c by type and a by its tag 7 leaves only b, and a removed child loses its
            // parent.
            group.RemoveViewByType(typeof(TextView));
            group.RemoveViewByTag(7);
            Assert.Equal(1, group.ChildrenCount);
            Assert.Null(a.Parent);

            group.AddChidren(a);
            // Index 5 is out of range and removes nothing; index 0 then removes b, so a moves to
            // the front of the list.
            group.RemoveAt(5);
            group.RemoveAt(0);
            Assert.Same(a, group.GetChildren(0));
            // While the group is off the page its child reports no parent; re-adding the group
            // restores it.
            group.RemoveFromParent();
            Assert.Null(a.Parent);
            Assert.Equal(0, page.ChildrenCount);
            page.AddChidren(group);
            Assert.Same(group, a.Parent);
            group.RemoveAll();
            Assert.Equal(0, group.ChildrenCount);
        }

        [Fact]
        public void BackgroundImageFromFileBeforeAndAfterAttaching()
        {
            var page = TestApp.Start();
            // A fresh directory per run keeps the image files apart, and the finally block deletes
            // it whatever the asserts do.
            var dir = Path.Combine(Path.GetTempPath(), "viewtests-" + Guid.NewGuid().ToString("N"));
            try
            {
                var path = WritePng(dir, "bg.png", 30, 20, SKColors.Red);
                var view = new FrameLayout { Width = 100, Height = 60, BackgroundImagePath = path };
                page.AddChidren(view);
                var image = LastOnPage().Subviews.OfType<UIImageView>().Single();
                // The image keeps its own 30 by 20 pixel size, while the image view stretches to
                // the control's 100 by 60.
                Assert.Equal(new CGSize(30, 20), image.Image.Size);
                Assert.Equal(new CGRect(0, 0, 100, 60), image.Frame);

                // Changing the path reloads into the same image view; a path to no file leaves it
                // with no image instead of failing.
                view.BackgroundImagePath = WritePng(dir, "bg2.png", 8, 8, SKColors.Blue);
                Assert.Equal(new CGSize(8, 8), image.Image.Size);
                view.BackgroundImagePath = Path.Combine(dir, "missing.png");
                Assert.Null(image.Image);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void HeldTouchRaisesLongPressInsteadOfUp()
        {
            var page = TestApp.Start();
            var view = new FrameLayout { Width = 100, Height = 100 };
            page.AddChidren(view);
            int longs = 0, ups = 0;
            view.MouseLongEventHandler = (s, e) => longs++;
            view.MouseUpEventHandler = (s, e) => ups++;

            // The finger stays down until the long press fires, waiting at most 3 seconds; lifting
            // it afterwards must not also count as a tap.
            TestApp.Touch("down", 20, 20);
            Assert.True(TestApp.RunUntil(() => longs == 1, 3));
            TestApp.Touch("up", 20, 20);
            Assert.Equal(0, ups);

            TestApp.Tap(20, 20);
            // After a quick tap, a second of main loop gives any pending long-press timer time to
            // fire, so the counts show that the tap raised only an up.
            TestApp.Run(1);
            Assert.Equal((1, 1), (longs, ups));
        }

        [Fact]
        public void PressSoonAfterATapTimesItsOwnLongPress()
        {
            var page = TestApp.Start();
            var view = new FrameLayout { Width = 100, Height = 100 };
            page.AddChidren(view);
            // The queue keeps handler calls in arrival order, so the final assert checks order as
            // well as count.
            var log = new System.Collections.Concurrent.ConcurrentQueue<string>();
            view.MouseLongEventHandler = (s, e) => log.Enqueue("long " + e.X);
            view.MouseUpEventHandler = (s, e) => log.Enqueue("up " + e.X);

            // Each press must be timed from its own down rather than from the earlier tap: the
            // press at 60 ends as an up, and only the held press at 40 ends as a long event.
            TestApp.Tap(20, 20);
            TestApp.Run(0.5);
            TestApp.Touch("down", 60, 60);
            TestApp.Run(0.5);   // held 0.5 s, lifted 1 s after the tap: still a tap
            TestApp.Touch("up", 60, 60);
            TestApp.Touch("down", 40, 40);
            Assert.True(TestApp.RunUntil(() => log.Count == 3, 3));
            TestApp.Touch("up", 40, 40);
            Assert.Equal(new[] { "up 20", "up 60", "long 40" }, log);
        }
    }
}
