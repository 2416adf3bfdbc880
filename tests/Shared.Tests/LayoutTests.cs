/*
 * Exercises the scrolling and gesture layouts: vertical and horizontal lists, pull-to-refresh,
 * paging, cover flow, side-image pages, swipe-menu rows, long-press reordering and the drawer.
 * Each layout is added to a test page, driven with synthetic touches through TestApp, and then
 * checked by reading the native UIScrollView's offset and content size or by finding which child
 * receives a tap. At finds the native view under a point, TappedAt identifies the wrapper a tap
 * reaches, and Add fills a group with FrameLayouts. Many expected numbers assume a screen 375
 * points wide; for example, three full-width pages give a content width of 1125.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;
using MJRefresh;
using UIKit;
using Xunit;

namespace Shared.Tests
{
    public class LayoutTests
    {
        // The innermost view of type T under a screen point (hit-tested, then up the superviews).
        static T At<T>(double x, double y) where T : UIView
        {
            // Hit-testing the key window means x and y are screen points.
            var window = UIApplication.SharedApplication.KeyWindow;
            // HitTest returns the deepest view under the point, so climbing the superviews finds
            // the nearest enclosing T, such as the scroll view around whichever child was hit.
            for (var v = window.HitTest(new CGPoint(x, y), null); v != null; v = v.Superview)
                if (v is T t)
                    return t;
            return null;
        }

        // Which of the views a tap at the screen point lands on.
        static View TappedAt(double x, double y, params View[] views)
        {
            // Every candidate shares one handler that records the sender; handlers are cleared
            // afterwards so they don't stay attached. The result is null if no candidate received
            // the tap.
            View touched = null;
            EventHandler<MouseEventArgs> h = (s, e) => touched = (View)s;
            foreach (var v in views)
                v.MouseDownEventHandler = h;
            TestApp.Tap(x, y);
            foreach (var v in views)
                v.MouseDownEventHandler = null;
            return touched;
        }

        static FrameLayout[] Add(ViewGroup group, int count, int? width = null, int? height = null, int step = 0)
        {
            var views = new FrameLayout[count];
            for (int i = 0; i < count; i++)
            {
                // A missing width or height becomes MatchParent. Y = i * step places children for
                // layouts that do not stack them; the default step of 0 leaves them all at 0.
                views[i] = new FrameLayout { Width = width ?? LayoutParams.MatchParent, Height = height ?? LayoutParams.MatchParent, Y = i * step };
                group.AddChidren(views[i]);
            }
            return views;
        }

        [Fact]
        public void VerticalScrollViewStacksChildrenAndScrolls()
        {
            var list = new VerticalScrolViewLayout { Height = 300 };
            TestApp.Start().AddChidren(list);
            var rows = Add(list, 3, height: 200);
            // Three 200-high rows stack at 0, 200 and 400; shrinking the middle row to 100 pulls
            // the last row up to 300.
            Assert.Equal(new[] { 0, 200, 400 }, rows.Select(r => r.Y));
            rows[1].Height = 100;
            Assert.Equal(300, rows[2].Y);

            var ys = new List<float>();
            bool decelerating = false;
            list.ScrolledEventHandler = (s, e) => { ys.Add(e.Y); decelerating |= list.Decelerating; };
            // The 100-point upward drag is held and then released without moving, which leaves the
            // offset at exactly 100.
            TestApp.Drag(100, 250, 100, 150, release: false);
            TestApp.Touch("move", 100, 150);   // held still before it lifts: no momentum
            TestApp.Touch("up", 100, 150);
            Assert.Equal(100, ys.Last());
            Assert.False(decelerating);
            TestApp.Drag(100, 250, 100, 0);   // past the end of the 500-high content: springs back to 200
            Assert.True(decelerating);
            // The view is 300 high, so the farthest the 500-high content can scroll is 500 − 300 =
            // 200; deceleration is reported while it settles.
            Assert.Equal(200, ys.Last());
            // With scrolling off, the drag must not raise any Scrolled events.
            list.ScrollEnabled = false;
            ys.Clear();
            TestApp.Drag(100, 250, 100, 50);
            Assert.Empty(ys);

            list.ScrollEnabled = true;
            // Removing the first child twice leaves only the old third row, which moves up to 0.
            list.RemoveAt(0);
            list.RemoveAt(0);
            Assert.Equal(0, rows[2].Y);
            TestApp.Drag(100, 250, 100, 100);   // content shorter than the view still scrolls by one point
            Assert.Equal(1, ys.Last());
        }

        [Fact]
        public void HorizontalScrollViewLinesUpChildrenAndScrollsToThem()
        {
            var strip = new HorizontalScrolViewLayout { Height = 100 };
            TestApp.Start().AddChidren(strip);
            var items = Add(strip, 3, width: 200);
            // Children line up by width: 0, 200, 400. Narrowing the first to 150 moves the others
            // to 150 and 350, for a content width of 150 + 200 + 200 = 550.
            Assert.Equal(new[] { 0, 200, 400 }, items.Select(v => v.X));
            items[0].Width = 150;
            Assert.Equal(new[] { 150, 350 }, new[] { items[1].X, items[2].X });
            var sv = At<UIScrollView>(10, 50);
            Assert.Equal(550, sv.ContentSize.Width);

            // Scrolling to child 1 uses its X, 150. Child 2 would need 350, but the offset cannot
            // go past 550 − 375 = 175.
            strip.ScrollToViewIndex(1);
            Assert.Equal(150, sv.ContentOffset.X);
            strip.ScrollToViewIndex(2);   // clamped to the end of the content
            Assert.Equal(175, sv.ContentOffset.X);
            // ScrollToX clamps on both sides: −20 becomes 0 and 1000 becomes 175.
            strip.ScrollToX(-20);
            Assert.Equal(0, sv.ContentOffset.X);
            strip.ScrollToX(1000);
            Assert.Equal(175, sv.ContentOffset.X);
            strip.ScrollToX(0);
            // The drag leaves the offset at 120, as the later assert shows, so a tap at x 60
            // reaches content x 180, inside the second child (150–350).
            TestApp.Drag(300, 50, 200, 50);
            Assert.Same(items[1], TappedAt(60, 50, items));
            // With scrolling off, the next 200-point drag leaves that 120 offset unchanged.
            strip.ScrollEnabled = false;
            TestApp.Drag(300, 50, 100, 50);
            Assert.Equal(120, sv.ContentOffset.X);   // 100 dragged, 20 flicked on
            // After the first child is removed, the rest close up to 0 and 200 and the content
            // shrinks to 400.
            strip.RemoveAt(0);   // the next one moves up to the start
            Assert.Equal(new[] { 0, 200 }, new[] { items[1].X, items[2].X });
            Assert.Equal(400, sv.ContentSize.Width);
        }

        [Fact]
        public void RefreshLayoutRefreshesWhenPulledPastTheHeader()
        {
            var refresh = new VerticalRefreshLayout { Height = 400 };
            TestApp.Start().AddChidren(refresh);
            var rows = Add(refresh, 2, height: 300);
            Assert.Equal(300, rows[1].Y);
            int begun = 0;
            refresh.BeginHeaderRefreshingAction = () => begun++;
            var ys = new List<float>();
            refresh.ScrolledEventHandler = (s, e) => ys.Add(e.Y);
            // The pull-to-refresh header is a subview of the native scroll view; Single also
            // asserts that there is only one.
            var header = At<UIScrollView>(100, 100).Subviews.OfType<MJRefreshHeader>().Single();

            // A 40-point pull springs back to 0 without starting, while the 100-point pull below
            // starts a refresh exactly once.
            TestApp.Drag(100, 100, 100, 140);   // pulled less than the header's height
            Assert.Equal(0, begun);
            Assert.Equal(0, ys.Last());
            TestApp.Drag(100, 100, 100, 200);
            Assert.Equal(1, begun);
            Assert.True(header.Refreshing);
            Assert.Equal(-54, ys.Last());   // the header stays open above the content
            // Starting again while a refresh is already running does not call the action a second
            // time; after EndHeaderRefreshing, a call from code starts a new refresh and reopens
            // the header.
            refresh.BeginHeaderRefreshing();
            Assert.Equal(1, begun);
            refresh.EndHeaderRefreshing();
            Assert.False(header.Refreshing);
            Assert.Equal(0, ys.Last());
            refresh.BeginHeaderRefreshing();
            Assert.Equal(2, begun);
            Assert.Equal(-54, ys.Last());
        }

        [Fact]
        public void PageLayoutSwipesPageByPage()
        {
            var pages = new PageLayout { Height = 200 };
            TestApp.Start().AddChidren(pages);
            var views = Add(pages, 3);
            var sv = At<UIScrollView>(100, 100);
            var dots = sv.Superview.Subviews.OfType<UIPageControl>().Single();
            // Three full-width pages give 3 × 375 = 1125, with one dot per page.
            Assert.Equal(1125, sv.ContentSize.Width);
            Assert.Equal(3, (int)dots.Pages);
            var changes = new List<int>();
            pages.PageChange = (p, i) => changes.Add(i);

            // A 200-point drag is more than half of the 375-point page, so the view moves on to
            // the next page; the following 50-point drag back snaps to the same page.
            TestApp.Drag(300, 100, 100, 100);   // more than half a page: the next one
            Assert.Equal(375, sv.ContentOffset.X);
            TestApp.Drag(300, 100, 250, 100);   // less: back
            Assert.Equal(375, sv.ContentOffset.X);
            // PageChange fires after the movement settles, hence the short run; two drags still
            // report only the one page change.
            TestApp.Run(0.1);
            Assert.Equal(new[] { 1 }, changes);
            Assert.Equal(1, (int)dots.CurrentPage);
            // Index 3 is past the last page and is ignored, so the view stays at page 2 (2 × 375 =
            // 750) and only 1 and 2 are reported.
            pages.PageIndex = 2;
            pages.PageIndex = 3;
            Assert.Equal(750, sv.ContentOffset.X);
            Assert.Equal(new[] { 1, 2 }, changes);
            pages.IsShowPoint = false;
            Assert.True(dots.Hidden);
            pages.ScrollEnabled = false;
            TestApp.Drag(100, 100, 300, 100);
            Assert.Equal(750, sv.ContentOffset.X);

            // Removing the page that is shown moves the view to page 1 and reports it; the content
            // and dots shrink to two pages.
            pages.RemoveAt(2);
            Assert.Equal(new[] { 1, 2, 1 }, changes);
            Assert.Equal(375, sv.ContentOffset.X);
            Assert.Equal(750, sv.ContentSize.Width);
            Assert.Equal(2, (int)dots.Pages);
            pages.RemoveAt(0);   // the second page becomes the first
            Assert.Equal(0, (int)views[1].RealView.Frame.X);
            Assert.Equal(375, sv.ContentSize.Width);
        }

        [Fact]
        public void CoverFlowSpacesPagesAndTurnsThem()
        {
            var flow = new CoverFlowLayout { Height = 200 };
            TestApp.Start().AddChidren(flow);
            // The row padding is set before the pages are added and the page padding after, yet
            // both apply. Each 295-wide page plus 10 of padding steps 305, giving 40, 345, 650 and
            // 955; the content is 955 + 295 + 40 = 1290.
            flow.RowPadding = 40;
            Add(flow, 4, width: 295);
            var sv = At<UIScrollView>(100, 100);
            flow.PagePadding = 10;
            Assert.Equal(new[] { 40, 345, 650, 955 }, sv.Subviews.Select(v => (int)v.Frame.X));
            Assert.Equal(1290, sv.ContentSize.Width);
            var dots = sv.Superview.Subviews.OfType<UIPageControl>().Single();
            var changes = new List<int>();
            flow.PageChange = (p, i) => changes.Add(i);

            TestApp.Drag(300, 100, 60, 100);   // a 240-point flick in the middle of the content carries on to the second page
            Assert.True(TestApp.RunUntil(() => changes.Count > 0));
            Assert.Equal(new[] { 1 }, changes);
            Assert.Equal(1, flow.PageIndex);
            Assert.Equal(1, (int)dots.CurrentPage);
            // One page step is 295 + 10 = 305.
            Assert.Equal(305, sv.ContentOffset.X);
            // Setting PageIndex from code reports the change right away and scrolls back to 0.
            flow.PageIndex = 0;
            Assert.Equal(new[] { 1, 0 }, changes);
            Assert.Equal(0, sv.ContentOffset.X);
            flow.IsShowPoint = false;
            Assert.True(dots.Hidden);
        }

        [Fact]
        public void HorizontalPagesTurnWithSpacingAndSideImages()
        {
            var hp = new HorizontalPages { Height = 300 };
            TestApp.Start().AddChidren(hp);
            // The side image views are placed one page step outside the pages. Pages sit at 50,
            // 345 and 640, stepping 275 + 20 = 295, so the images land at 50 − 295 = −245 and 640
            // + 295 = 935. The content is 640 + 275 + 50 = 965.
            hp.SetLeftAndRightImageView(new ImageView(), new ImageView());
            Add(hp, 3);
            hp.JMBJ = 20;
            hp.TCBJ = 30;   // pages 275 wide, 20 apart, 50 from the sides
            var sv = At<UIScrollView>(187, 150);
            Assert.Equal(new[] { -245, 935, 50, 345, 640 }, sv.Subviews.Select(v => (int)v.Frame.X));
            Assert.Equal(965, sv.ContentSize.Width);
            var log = "";
            hp.StartScrollAction = () => log += "start ";
            hp.EndScrollAction = () => log += "end ";
            hp.NoMoreAction = () => log += "nomore ";
            hp.PageChange = (p, i) => log += "page" + i + " ";

            // A 200-point left drag turns one page, to an offset of 295, and logs start, then the
            // page change, then end.
            TestApp.Drag(300, 150, 100, 150);
            TestApp.Run(0.1);
            Assert.Equal("start page1 end ", log);
            Assert.Equal(295, sv.ContentOffset.X);
            hp.PageIndex = 2;
            TestApp.Run(0.1);
            Assert.Equal(590, sv.ContentOffset.X);
            log = "";
            // On the last page a further drag only raises NoMoreAction and leaves the offset at
            // 590.
            TestApp.Drag(300, 150, 100, 150);   // past the last page
            TestApp.Run(0.1);
            Assert.Equal("nomore ", log);
            Assert.Equal(590, sv.ContentOffset.X);
            // The log is not cleared first, so the earlier "nomore " stays ahead of the start,
            // page and end entries for this jump.
            hp.PageIndex = 0;
            TestApp.Run(0.1);
            Assert.Equal("nomore start page0 end ", log);
            Assert.Equal(0, sv.ContentOffset.X);
        }

        [Fact]
        public void RowLayoutOpensOneRowMenuAtATime()
        {
            var page = TestApp.Start();
            var rows = new RowLayout[2];
            int opened = 0;
            for (int i = 0; i < 2; i++)
            {
                // Rows are 80 high and placed 100 apart, so the points at y 40 and y 140 fall in
                // the first and second row.
                rows[i] = new RowLayout { Height = 80, Y = i * 100 };
                page.AddChidren(rows[i]);
                rows[i].AddLeftView(new Button());
                rows[i].AddRightView(new Button());
                rows[i].AddRightView(new Button());
                rows[i].OpenMenuAction = () => opened++;
            }
            UIScrollView sv0 = At<UIScrollView>(187, 40), sv1 = At<UIScrollView>(187, 140);
            // With one 70-wide left button and two on the right, the content is 375 + 70 + 140 =
            // 585. At rest the offset is 70, which hides the left button; fully right-open is 70 +
            // 140 = 210, and left-open is 0.
            Assert.Equal(585, sv0.ContentSize.Width);
            Assert.Equal(70, sv0.ContentOffset.X);

            // A 15-point drag snaps back to the rest offset of 70.
            TestApp.Drag(300, 40, 285, 40);   // too short to open
            Assert.Equal(70, sv0.ContentOffset.X);
            TestApp.Drag(300, 40, 100, 40);   // swipe left: the right buttons
            Assert.True(rows[0].IsShowRight);
            Assert.Equal(210, sv0.ContentOffset.X);
            // Opening a menu on one row closes any open menu on the other row; each opening counts
            // once, giving 2.
            TestApp.Drag(100, 140, 300, 140);   // swipe right on the other row: its left button, the first row closes
            Assert.True(rows[1].IsShowLeft);
            Assert.Equal(0, sv1.ContentOffset.X);
            Assert.False(rows[0].IsShowRight);
            Assert.Equal(70, sv0.ContentOffset.X);
            Assert.Equal(2, opened);

            rows[1].OpenRightMenu();   // with the left side open it only closes it
            Assert.False(rows[1].IsShowLeft || rows[1].IsShowRight);
            Assert.Equal(70, sv1.ContentOffset.X);
            rows[1].OpenRightMenu();
            Assert.Equal(210, sv1.ContentOffset.X);
            rows[1].HideMenu();
            Assert.Equal(70, sv1.ContentOffset.X);
            // The second OpenRightMenu and this OpenLeftMenu each count, giving 4; the call that
            // only closed a menu and HideMenu do not count.
            rows[0].OpenLeftMenu();
            Assert.Equal(0, sv0.ContentOffset.X);
            Assert.Equal(4, opened);

            // The separator line is the scroll view's only 1-point-high subview, and it takes
            // LineColor.
            rows[0].LineColor = 0xFF102030;
            Assert.Equal(UIColor.FromRGBA(0x10, 0x20, 0x30, 0xFF), sv0.Subviews.Single(v => v.Frame.Height == 1).BackgroundColor);
        }

        // Holds the finger until the long press begins, then drags and lets go.
        static void LongDrag(double y1, double y2, double hold = 1.2)
        {
            // The finger goes down, is held for the long-press delay, moves in four equal steps
            // and then lifts.
            TestApp.Touch("down", 100, y1);
            TestApp.Run(hold);
            for (int i = 1; i <= 4; i++)
                TestApp.Touch("move", 100, y1 + (y2 - y1) * i / 4);
            TestApp.Touch("up", 100, y2);
        }

        [Fact]
        public void LongPressMoveSwapsTwoChildren()
        {
            var grid = new LongPressMoveVerticalScrolViewLayout { Height = 400 };
            TestApp.Start().AddChidren(grid);
            var items = Add(grid, 3, height: 100, step: 100);
            View selected = null, replaced = null;
            grid.ReplaceChanged = (a, b) => { selected = a; replaced = b; };

            // Dropping the first child onto the second reports them as (selected, replaced) and
            // swaps their places, which the taps below confirm.
            LongDrag(50, 150, 0.7);
            Assert.True(TestApp.RunUntil(() => selected != null));
            Assert.Same(items[0], selected);
            Assert.Same(items[1], replaced);
            Assert.Same(items[1], TappedAt(100, 50, items));
            Assert.Same(items[0], TappedAt(100, 150, items));
            selected = null;
            LongDrag(250, 350, 0.7);   // dropped on nothing: back to its place
            TestApp.Run(1.2);
            // The run gives the return movement time to finish before the places are checked.
            Assert.Null(selected);
            Assert.Same(items[2], TappedAt(100, 250, items));
        }

        [Fact]
        public void MusicLayoutReportsWhereALongPressedChildIsDropped()
        {
            var music = new MusicVerticalScrolViewLayout { Height = 400 };
            TestApp.Start().AddChidren(music);
            var items = Add(music, 3, height: 100, step: 100);
            View target = null, dragged = null, pressed = null;
            music.ReplaceChanged = (t, d) => { target = t; dragged = d; };
            music.LongPressAction = v => pressed = v;

            // The children end at y 300, so a press at 350 hits no child and nothing is reported.
            LongDrag(350, 250);   // pressed on no child
            // A 20-point move stays inside the first child, so no drop is reported.
            LongDrag(50, 70);   // dropped where it was
            Assert.Null(target ?? pressed);
            // The drop is reported as (target, dragged), but unlike the long-press grid the
            // children keep their places, as the final tap shows.
            LongDrag(50, 250);
            Assert.Same(items[2], target);
            Assert.Same(items[0], dragged);
            Assert.Null(pressed);
            // Dropping onto empty space reports the pressed child through LongPressAction instead
            // of ReplaceChanged.
            LongDrag(150, 350);   // onto empty space
            Assert.Same(items[1], pressed);
            Assert.Same(items[0], TappedAt(100, 50, items));
        }

        [Fact]
        public void DrawerOpensFromTheEdgeAndCloses()
        {
            var drawer = new UIDrawerLayout();
            TestApp.Start().AddChidren(drawer);
            var main = Add(drawer, 1)[0];
            var menu = new FrameLayout();
            drawer.AddLeftView(menu);
            Assert.Same(main, TappedAt(100, 300, main, menu));
            drawer.OpenLeftMenu();
            Assert.Same(menu, TappedAt(100, 300, main, menu));
            // The drawer's last native subview is the dim layer behind the open menu; its alpha
            // should be about 180 / 255 ≈ 0.706.
            drawer.RealView.Subviews.Last().BackgroundColor.GetRGBA(out _, out _, out _, out var dim);
            Assert.Equal(180 / 255.0, (double)dim, 3);   // the dim behind the open menu, from ints 0-255
            drawer.CloseLeftMenu();
            Assert.Same(main, TappedAt(100, 300, main, menu));

            TestApp.Drag(2, 300, 150, 300);   // less than half the width: back
            Assert.Same(main, TappedAt(100, 300, main, menu));
            TestApp.Drag(2, 300, 250, 300);
            Assert.Same(menu, TappedAt(100, 300, main, menu));
            TestApp.Drag(370, 300, 100, 300);   // back from the uncovered edge
            Assert.Same(main, TappedAt(100, 300, main, menu));
            // In lock mode an edge drag that would otherwise open the menu leaves it closed.
            drawer.IsDrawerLockMode = true;
            TestApp.Drag(2, 300, 250, 300);
            Assert.Same(main, TappedAt(100, 300, main, menu));
        }

        [Fact]
        public void MissingOrOutOfRangeInputIsIgnored()
        {
            var page = TestApp.Start();
            var strip = new HorizontalScrolViewLayout { Height = 50 };
            page.AddChidren(strip);
            strip.ScrollToViewIndex(0);   // no children

            var row = new RowLayout { Height = 80, Y = 100 };
            page.AddChidren(row);
            int opened = 0;
            row.OpenMenuAction = () => opened++;
            // A null left view is ignored, and with no buttons on either side neither open call
            // counts or marks a side as shown.
            row.AddLeftView(null);
            row.OpenLeftMenu();
            row.OpenRightMenu();   // no buttons on either side
            Assert.Equal(0, opened);
            Assert.False(row.IsShowLeft || row.IsShowRight);

            var hp = new HorizontalPages { Height = 100, Y = 200 };
            page.AddChidren(hp);
            hp.SetLeftAndRightImageView(null, new ImageView());
            Add(hp, 2);
            // Only the two pages are in the scroll view, so no side image is added when the left
            // one is null.
            Assert.Equal(2, At<UIScrollView>(187, 250).Subviews.Length);
            // An index past the end is ignored; the count drops from 2 to 1 only after the valid
            // RemoveAt(1).
            hp.RemoveAt(5);
            hp.PageIndex = 1;
            hp.RemoveAt(1);   // the page shown goes: the last one left is shown
            Assert.Equal(1, hp.ChildrenCount);
            Assert.Equal(0, hp.PageIndex);

            var drawer = new UIDrawerLayout();
            page.AddChidren(drawer);
            FrameLayout first = new FrameLayout(), second = new FrameLayout();
            drawer.AddLeftView(first);
            drawer.AddLeftView(null);
            // Adding a second left view detaches the first, so its Parent becomes null; the null
            // in between is ignored.
            drawer.AddLeftView(second);   // replaces the first
            Assert.Null(first.Parent);
            drawer.OpenLeftMenu();
            Assert.Same(second, TappedAt(100, 300, first, second));
        }
    }
}
