/*
 * Wraps a native pattern-lock view, stored as uiView, so shared code can place it, color its lines
 * and react to each drawn pattern. Geometry setters rebuild the native frame, and color setters
 * decode ARGB integers into UIColor. A weakly bound nested listener forwards each completed
 * gesture to OnLockVerifyEvent. Callers check the pattern themselves and then call
 * showCorrectStatus to show the outcome.
 */
using System;
using Shared.IOS.TBL;
using UIKit;

namespace Shared
{
    public class GestureLockView : View
    {
        /// <summary>
        /// Receives the selected-points string and the number of points selected, as given by the
        /// native view.
        /// </summary>
        public Action<string, int> OnLockVerifyEvent;
        private OnLockVerifyListener mOnLockVerifyListener;

        private RENVETOGestureLockView mRENVETOGestureLockView
        {
            get { return uiView as RENVETOGestureLockView; }
            set { uiView = value; }
        }

        public GestureLockView()
        {
            mRENVETOGestureLockView = new RENVETOGestureLockView()
            {
                Delegate = new OnLockVerifyListener(this)
            };
        }

        private void RefreshFrame()
        {
            // Uses all four current coordinates, so each of the four geometry setters
            // re-initializes the native frame.
            mRENVETOGestureLockView.InitWithFrameLockView(new CoreGraphics.CGRect(X, Y, Width, Height));
        }

        /// <summary>
        /// 设置宽度。
        /// </summary>
        public override int Width
        {
            get { return base.Width; }
            set
            {
                base.Width = value;
                RefreshFrame();
            }
        }

        /// <summary>
        /// 设置高度。
        /// </summary>
        public override int Height
        {
            get { return base.Height; }
            set
            {
                base.Height = value;
                RefreshFrame();
            }
        }

        /// <summary>
        /// 设置X坐标。
        /// </summary>
        public override int X
        {
            get { return base.X; }
            set
            {
                base.X = value;
                RefreshFrame();
            }
        }

        /// <summary>
        /// 设置Y坐标。
        /// </summary>
        public override int Y
        {
            get { return base.Y; }
            set
            {
                base.Y = value;
                RefreshFrame();
            }
        }

        public uint LockViewCorrectColor
        {
            set
            {
                // ARGB layout: for 0x8000FF00, alpha is 0x80, red 0x00, green 0xFF and blue 0x00.
                uint mColorR = value / 256 / 256 % 256;
                uint mColorG = value / 256 % 256;
                uint mColorB = value % 256;
                uint mColorA = value / 256 / 256 / 256 % 256;
                mRENVETOGestureLockView.SelectedLineColor =
                    UIColor.FromRGBA((byte) mColorR, (byte) mColorG, (byte) mColorB, (byte) mColorA);
            }
        }

        public uint LockViewErrorColor
        {
            set
            {
                // Same ARGB decoding as the correct color, applied to the line drawn for a wrong
                // pattern.
                uint mColorR = value / 256 / 256 % 256;
                uint mColorG = value / 256 % 256;
                uint mColorB = value % 256;
                uint mColorA = value / 256 / 256 / 256 % 256;
                mRENVETOGestureLockView.ErrorLineColor =
                    UIColor.FromRGBA((byte) mColorR, (byte) mColorG, (byte) mColorB, (byte) mColorA);
            }
        }

        /// <summary>
        /// // 右对勾错误显示红色的x。
        /// </summary>
        /// <param name="isTrue"></param>
        public void showCorrectStatus(bool isTrue)
        {
            // Inverts the flag: true clears the error display and false turns it on.
            mRENVETOGestureLockView.ShowErrorStatus = !isTrue;
        }

        /// <summary>
        /// Native delegate holding the wrapper weakly, so the native view's reference does not keep
        /// the wrapper alive.
        /// </summary>
        public class OnLockVerifyListener : SSGestureLockViewDelegate
        {
            [System.Weak]
            private GestureLockView _GestureLockView;

            public OnLockVerifyListener(GestureLockView view)
            {
                _GestureLockView = view;
            }

            /// <summary>
            /// 手势回调。
            /// </summary>
            /// <param name="selectNumStr"></param>
            /// <param name="selectCount"></param>
            public override void onDidSelectedGestureLockView(string selectNumStr, int selectCount)
            {
                // Forwarded unchanged; with no handler assigned, the gesture is dropped.
                _GestureLockView.OnLockVerifyEvent?.Invoke(selectNumStr, selectCount);
            }
        }
    }
}
