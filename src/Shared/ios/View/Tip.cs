/*
 * Shows a popup text tip pointing at a shared View, turning the packed ARGB BackgroundColor into a
 * UIColor and placing the tip inside the application's root frame layout.
 */
using System;
using Shared;
using UIKit;
using CoreGraphics;

namespace Shared
{
	public class Tip
	{
		public Tip()
		{
			this.BackgroundColor= 0XFF323232;
		}

 
		public Int32 CloseTime { get; set; }
		public String Text { get; set; }
		public AMPopTipDirection Direction { get; set; }
		public Int32 MaxWidth { get; set; }
		public UInt32 BackgroundColor { get; set; }

		public void Show(Shared.View view)
		{
			AMPopTip popTip = AMPopTip.PopTip();
			// Each color byte is divided by 255, so the default 0xFF323232 gives alpha 1 and red,
			// green and blue each 50/255.
			popTip.PopoverColor = new UIColor((nfloat)((BackgroundColor >> 16) & 0xff) / 255.0f, (nfloat)((BackgroundColor >> 8) & 0xff) / 255.0f, (nfloat)(BackgroundColor & 0xff) / 255.0f, (nfloat)(((BackgroundColor >> 24) & 0xff) / 255.0f));
			popTip.ShowText(Text, Direction, this.MaxWidth, Application.RootFrameLayout, view.RealView.ConvertRectToView(view.RealView.Bounds, Application.RootFrameLayout), this.CloseTime);
		}
	}
}
