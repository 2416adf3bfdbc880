// Stand-in for MJRefresh (the third-party pull-to-refresh library, namespace MJRefresh): a header attached to a
// scroll view that begins refreshing when the user pulls the content down past it and lets go, runs the
// refreshing action, and stays open until EndRefreshing (Shared.VerticalRefreshLayout uses it).
using System;
using System.Runtime.CompilerServices;
using CoreGraphics;
using UIKit;

namespace MJRefresh
{
	public class MJRefreshHeader : UIView
	{
		/// <summary>The header's height, in points: how far the content must be pulled down to refresh.</summary>
		internal const float HeaderHeight = 54;

		UIScrollView scrollView;
		nfloat insetAdded;

		public MJRefreshHeader() : base(new CGRect(0, -HeaderHeight, 0, HeaderHeight)) { }

		/// <summary>The header is refreshing (between BeginRefreshing and EndRefreshing).</summary>
		public bool Refreshing { get; private set; }

		/// <summary>Runs when refreshing begins.</summary>
		public Action RefreshingBlock { get; set; }

		/// <summary>Opens the header above the content (the scroll view's top inset grows by its height) and runs
		/// RefreshingBlock; nothing when already refreshing.</summary>
		public void BeginRefreshing()
		{
			if (Refreshing)
				return;
			Refreshing = true;
			var sv = scrollView;
			if (sv != null)
			{
				Place();
				insetAdded = Frame.Height;
				var inset = sv.ContentInset;
				inset.Top += insetAdded;
				sv.ContentInset = inset;
				// Inset and offset change at once. MJRefresh animates them.
				sv.ContentOffset = new CGPoint(sv.ContentOffset.X, -inset.Top);
			}
			RefreshingBlock?.Invoke();
		}

		/// <summary>Closes the header: the scroll view's top inset and offset go back.</summary>
		public void EndRefreshing()
		{
			if (!Refreshing)
				return;
			Refreshing = false;
			var sv = scrollView;
			if (sv != null)
			{
				var inset = sv.ContentInset;
				inset.Top -= insetAdded;
				insetAdded = 0;
				sv.ContentInset = inset;
				if (sv.ContentOffset.Y < -inset.Top)
					sv.ContentOffset = new CGPoint(sv.ContentOffset.X, -inset.Top);
			}
		}

		internal void Attach(UIScrollView sv)
		{
			scrollView = sv;
			Place();
			sv.AddSubview(this);
			sv.Scrolled += OnScrolled;
			sv.DraggingEnded += OnDraggingEnded;
		}

		internal void Detach()
		{
			var sv = scrollView;
			if (sv == null)
				return;
			EndRefreshing();
			sv.Scrolled -= OnScrolled;
			sv.DraggingEnded -= OnDraggingEnded;
			RemoveFromSuperview();
			scrollView = null;
		}

		// Above the content, as wide as the scroll view.
		void Place()
		{
			var sv = scrollView;
			if (sv != null)
				Frame = new CGRect(0, -Frame.Height, sv.Frame.Width, Frame.Height);
		}

		void OnScrolled(object sender, EventArgs e) => Place();

		// Let go while pulled down past the header: refresh.
		void OnDraggingEnded(object sender, DraggingEventArgs e)
		{
			var sv = scrollView;
			if (sv == null || Refreshing)
				return;
			if (sv.ContentOffset.Y < -(sv.ContentInset.Top + Frame.Height))
				BeginRefreshing();
		}
	}

	public class MJRefreshNormalHeader : MJRefreshHeader
	{
		public MJRefreshNormalHeader()
		{
			// This label's text is never set here. MJRefresh fills it with the last refresh time.
			LastUpdatedTimeLabel = new UILabel(new CGRect(0, HeaderHeight / 2, 0, HeaderHeight / 2));
			AddSubview(LastUpdatedTimeLabel);
		}

		/// <summary>The label telling when the content was last refreshed.</summary>
		public UILabel LastUpdatedTimeLabel { get; }
	}

	/// <summary>MJRefresh's UIScrollView category: the header attached to a scroll view.</summary>
	public static class UIScrollView_MJRefresh
	{
		static readonly ConditionalWeakTable<UIScrollView, MJRefreshHeader> headers = new ConditionalWeakTable<UIScrollView, MJRefreshHeader>();

		/// <summary>Attaches the header to the scroll view (as its subview, above the content), replacing the one
		/// attached before.</summary>
		public static void SetMj_header(this UIScrollView scrollView, MJRefreshHeader header)
		{
			if (headers.TryGetValue(scrollView, out var old))
			{
				if (old == header)
					return;
				old.Detach();
				headers.Remove(scrollView);
			}
			if (header == null)
				return;
			headers.Add(scrollView, header);
			header.Attach(scrollView);
		}

		public static MJRefreshHeader Mj_header(this UIScrollView scrollView) =>
			headers.TryGetValue(scrollView, out var header) ? header : null;
	}
}
