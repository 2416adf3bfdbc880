/*
 * Keeps a list of child views together with their native views, linking each child to this group
 * as its Parent. The children's native views go into realViewGroup, while backgroundImage sits in
 * the view set through viewGroup. Size and background changes reach the native views only while
 * IsCanRefresh is true. Removal goes through each child's RemoveFromParent, and before a group
 * detaches it clears Parent on all of its descendants.
 */
namespace Shared
{
	/// <summary>
	/// ViewGroup
	/// </summary>
	public class ViewGroup : View
	{
		/// <summary>
		/// Setting it also adds backgroundImage as a subview of the new view, so the background
		/// appears only in a view assigned here.
		/// </summary>
		internal UIKit.UIView viewGroup {
			set {
				uiView = value;
				viewGroup.AddSubview (backgroundImage);
			}
			get { return uiView; }
		}

		/// <summary>
		/// Container for the children's native views; AddChidren and the Width and Height setters
		/// use it, so it must be set before they run.
		/// </summary>
		internal UIKit.UIView realViewGroup;

		private UIKit.UIImageView backgroundImage = new UIKit.UIImageView () {Tag=int.MinValue};
		internal System.Collections.Generic.List<View> viewList = new System.Collections.Generic.List<View> ();

		public override int Width {
			set {
				base.Width = value;
				if (!IsCanRefresh)
					return;
				var backFrame = backgroundImage.Frame;
				backFrame.Width = Width;
				backgroundImage.Frame = backFrame;
				var viewGroupFrame = realViewGroup.Frame;
				viewGroupFrame.Width = Width;
				realViewGroup.Frame = viewGroupFrame;
			}
			get { return base.Width; }
		}

		public override int Height {
			set {
				base.Height = value;
				if (!IsCanRefresh)
					return;
				var backFrame = backgroundImage.Frame;
				backFrame.Height = Height;
				backgroundImage.Frame = backFrame;
				var viewFrame = realViewGroup.Frame;
				viewFrame.Height = Height;
				realViewGroup.Frame = viewFrame;
			}
			get { return base.Height; }
		}

		/// <summary>
		/// Links and attaches the child before checking IsCanRefresh. Only when refresh is allowed
		/// is the child refreshed and its descendants re-linked to their groups, and, if it is a
		/// group, its direct children are refreshed too.
		/// </summary>
		public virtual void AddChidren (View view)
		{
			view.Parent = this;
			viewList.Add (view);
			realViewGroup.AddSubview (view.RealView);
			if (!IsCanRefresh)
				return;
			view.Refresh ();
            // 递归其子view添加父亲对象 方便上级传递与掠过查找
            addParentToAllSubViews(view);
            if (view is ViewGroup)
            {
            	var viewGroup = (ViewGroup)view;
            	for (var i = 0; i < viewGroup.ChildrenCount; i++)
            	{
            		var child = viewGroup.GetChildren (i);
            		child.Refresh ();
            	}
            }
        }

        internal void addParentToAllSubViews(View view)
        {
            if (view is ViewGroup)
            {
                var viewG = view as ViewGroup;
                for (int i = 0; i < viewG.viewList.Count; i++)
                {
                    var v = viewG.viewList[i];
                    if (v != null)
                    {
                        v.Parent = viewG;
                        addParentToAllSubViews(v);
                    }
                }
            }
        }

        public virtual int ChildrenCount {
			get {
				return viewList.Count;
			}
		}

		private string backgroundImagePath;

		/// <summary>
		/// The path is always stored, but the image is loaded only while IsCanRefresh is true and
		/// Radius is 0; Refresh reapplies it once those conditions hold.
		/// </summary>
		public virtual string BackgroundImagePath {
			set {
				backgroundImagePath = value;
				if (!IsCanRefresh || Radius != 0)
					return;
				backgroundImage.Image = UIKit.UIImage.FromFile(Shared.IO.FileUtils.GetImageFilePath(backgroundImagePath));
			}
			get {
				return backgroundImagePath;
			}
		}
		public override void Refresh ()
		{
			base.Refresh ();
			BackgroundImagePath = backgroundImagePath;
		}
		internal virtual void Remove (View view)
		{
			if (view == null)
				return;
			viewList.Remove (view);
			if (view.RealView.Superview != null)
				view.RealView.RemoveFromSuperview ();
			view.Parent = null;
		}

        /// <summary>
        /// Clears Parent on every descendant, depth-first, but leaves each viewList intact.
        /// </summary>
        internal virtual void removeChildParent()
        {
            for (int i = 0; i < viewList.Count; i++)
            {
                var view = viewList[i];
                if (view != null)
                {
                    if (view is ViewGroup)
                        (view as ViewGroup).removeChildParent();
                    view.Parent = null;
                }
            }
        }

        public override void RemoveFromParent()
        {
            removeChildParent();
            base.RemoveFromParent();
        }

        /// <summary>
        /// Always takes index 0 and stops only when viewList is empty, so it depends on each
        /// child's RemoveFromParent taking that child out of this list.
        /// </summary>
        public virtual void RemoveAll ()
		{
			while (0 < viewList.Count) {
				var child = GetChildren (0);
				child?.RemoveFromParent ();
			}
		}

		public virtual void RemoveAt (int index)
		{
			var child = GetChildren (index);
			child?.RemoveFromParent ();
		}

		/// <summary>
		/// 没有的话 返回null
		/// </summary>
		/// <returns>The children.</returns>
		/// <param name="index">Index.</param>
		public View GetChildren (int index)
		{
			// Out-of-range indexes give null; with three children, index 3 makes 2 < 3 true and
			// returns null.
			if (index < 0 || viewList.Count - 1 < index)
				return null;
			return viewList [index];
		}

		public void RemoveViewByType (System.Type type)
		{
			// Matches the exact runtime type, not subclasses. After a removal, i-- rechecks the
			// slot that the next child shifts into.
			for (var i = 0; i < viewList.Count; i++) {
				if (viewList [i].GetType () == type) {
					viewList [i].RemoveFromParent ();
					i--;
				}
			}
		}

		public void RemoveViewByTag (object tag)
		{
			for (var i = 0; i < viewList.Count; i++) {
				if (Equals (viewList [i].Tag, tag)) {
					viewList [i].RemoveFromParent ();
					i--;
				}
			}
		}
	}
}
