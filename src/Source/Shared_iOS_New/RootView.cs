/*
 * Subclasses ViewGroup without adding members; its constructor only calls the base constructor.
 */
using CoreGraphics;
using CoreMedia;
using Foundation;
using System.Runtime.Remoting;
using UIKit;

namespace Shared
{
    class RootView : ViewGroup
    {

        public RootView() : base()
        {
        }
    }
}
