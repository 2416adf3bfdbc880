/*
 * Exposes the native biometric helper to shared code. A static query reports whether Touch ID,
 * Face ID or neither is available. A singleton starts a prompt and reports its outcome through
 * OnRENVETOTouchIDStateBackEvent. Callers check the support type first, subscribe to the event on
 * Instance, and then call showTouchIDWithDescribe.
 */
using System;
using Shared.IOS.TBL;

namespace Shared
{
    public class TouchIDUtils
    {
        /// <summary>
        /// Created once when the type initializes; Instance always returns this object.
        /// </summary>
        private static TouchIDUtils ourInstance = new TouchIDUtils();
        /// <summary>
        /// An instance-level event, so subscribers attach through Instance; it is raised from the
        /// native completion callback.
        /// </summary>
        public EventHandler<TouchIDState> OnRENVETOTouchIDStateBackEvent;
        public static TouchIDUtils Instance => ourInstance;

        /// <summary>
        /// 支持类型
        /// </summary>
        public enum TouchIDSupperType
        {
            TouchID,
            FaceID,
            None
        }

        /// <summary>
        /// TouchID状态
        /// </summary>
        public enum TouchIDState
        {
            NotSupport,
            Success,
            Fail,
            InputPassword,
            TouchIDLockout
        }

        /// <summary>
        /// 首先先通过这个方法判断支持什么功能ID
        /// </summary>
        /// <returns></returns>
        public static TouchIDSupperType getTouchIDSupperType()
        {
            var mSupperType = TouchIDSupperType.None;
            // Any native value other than Touch or Face maps to None.
            switch (RENVETOTouchID.SharedInstance.RENVETO_canSupperBiometrics)
            {
                case RENVETOTouchIDSupperType.Touch:
                    mSupperType = TouchIDSupperType.TouchID;
                    break;
                case RENVETOTouchIDSupperType.Face:
                    mSupperType = TouchIDSupperType.FaceID;
                    break;
                default:
                    mSupperType = TouchIDSupperType.None;
                    break;
            }

            return mSupperType;
        }

        /// <summary>
        /// 用TouchID/FaceID验证。
        /// </summary>
        /// <param name="descTitle"></param>
        /// <param name="mLocalizedReason"></param>
        public void showTouchIDWithDescribe(string descTitle, string mLocalizedReason)
        {
            // A null title or reason falls back to built-in default prompt text; an empty string
            // is passed through unchanged.
            if (descTitle == null)
            {
                descTitle = "输入密码验证";
            }
            if (mLocalizedReason == null)
            {
                mLocalizedReason = "通过Home键验证已有指纹";
            }

            RENVETOTouchID.SharedInstance.RENVETO_showTouchIDWithDescribe(descTitle, mLocalizedReason, (RENVETOTouchIDState mState, Foundation.NSError mError) =>
            {
                // Native errors are reported as NotSupport and the NSError itself is not
                // forwarded; native states not listed here raise no event.
                switch (mState)
                {
                    case RENVETOTouchIDState.NS_ERROR:
                        OnRENVETOTouchIDStateBackEvent?.Invoke(this, TouchIDState.NotSupport);
                        break;
                    case RENVETOTouchIDState.TouchIDStateSuccess:
                        OnRENVETOTouchIDStateBackEvent?.Invoke(this, TouchIDState.Success);
                        break;
                    case RENVETOTouchIDState.TouchIDStatePasswords:
                        OnRENVETOTouchIDStateBackEvent?.Invoke(this, TouchIDState.InputPassword);
                        break;
                    case RENVETOTouchIDState.TouchIDStateLockOut:
                        OnRENVETOTouchIDStateBackEvent?.Invoke(this, TouchIDState.TouchIDLockout);
                        break;
                }
            });

        }



    }
}
