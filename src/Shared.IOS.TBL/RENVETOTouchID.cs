/*
 * Wraps LocalAuthentication biometric checks behind one shared instance. The support query and the
 * prompt each create a new LAContext and first ask whether the biometrics policy can be evaluated.
 * The prompt then evaluates it and maps success, or the error's LAStatus code, to a
 * RENVETOTouchIDState. That state is passed to the callback along with the error.
 */
using System;
using Foundation;
using LocalAuthentication;

namespace Shared.IOS.TBL
{
    /// <summary>
    /// 手机支持的生物识别。
    /// </summary>
    public enum RENVETOTouchIDSupperType
    {
        None,
        Touch,
        Face
    }

    /// <summary>
    /// 验证结果。
    /// </summary>
    public enum RENVETOTouchIDState
    {
        NS_ERROR,               // 不支持/不能验证
        TouchIDStateSuccess,    // 验证成功
        TouchIDStateFail,       // 验证失败/取消
        TouchIDStatePasswords,  // 选择输入密码
        TouchIDStateLockOut     // 多次失败被锁定
    }

    /// <summary>
    /// TouchID/FaceID验证 (LocalAuthentication)。
    /// </summary>
    public class RENVETOTouchID : NSObject
    {
        private static readonly RENVETOTouchID sharedInstance = new RENVETOTouchID();

        public static RENVETOTouchID SharedInstance
        {
            get { return sharedInstance; }
        }

        public RENVETOTouchIDSupperType RENVETO_canSupperBiometrics
        {
            get
            {
                var context = new LAContext();
                NSError error;
                // Any failure to evaluate, including lockout, reports None here.
                if (!context.CanEvaluatePolicy(LAPolicy.DeviceOwnerAuthenticationWithBiometrics, out error))
                {
                    return RENVETOTouchIDSupperType.None;
                }
                switch (context.BiometryType)
                {
                    case LABiometryType.TouchId:
                        return RENVETOTouchIDSupperType.Touch;
                    case LABiometryType.FaceId:
                        return RENVETOTouchIDSupperType.Face;
                    default:
                        return RENVETOTouchIDSupperType.None;
                }
            }
        }

        /// <summary>
        /// 验证。descTitle是输入密码按钮的文字，localizedReason是验证的说明。
        /// </summary>
        public void RENVETO_showTouchIDWithDescribe(string descTitle, string localizedReason, Action<RENVETOTouchIDState, NSError> block)
        {
            var context = new LAContext
            {
                LocalizedFallbackTitle = descTitle
            };
            NSError error;
            if (!context.CanEvaluatePolicy(LAPolicy.DeviceOwnerAuthenticationWithBiometrics, out error))
            {
                // Before any prompt, only lockout is told apart; every other reason, such as no
                // enrolled biometrics, gives NS_ERROR.
                block?.Invoke(StatusOf(error) == LAStatus.BiometryLockout ? RENVETOTouchIDState.TouchIDStateLockOut : RENVETOTouchIDState.NS_ERROR, error);
                return;
            }
            // This reply runs after the user responds, on a queue chosen by LocalAuthentication,
            // so the callback may not run on the main thread.
            context.EvaluatePolicy(LAPolicy.DeviceOwnerAuthenticationWithBiometrics, localizedReason, (bool success, NSError evaluateError) =>
            {
                if (success)
                {
                    block?.Invoke(RENVETOTouchIDState.TouchIDStateSuccess, null);
                    return;
                }
                switch (StatusOf(evaluateError))
                {
                    // Choosing the fallback button gives TouchIDStatePasswords; cancels and failed
                    // matches fall through to TouchIDStateFail.
                    case LAStatus.UserFallback:
                        block?.Invoke(RENVETOTouchIDState.TouchIDStatePasswords, evaluateError);
                        break;
                    case LAStatus.BiometryLockout:
                        block?.Invoke(RENVETOTouchIDState.TouchIDStateLockOut, evaluateError);
                        break;
                    default:
                        block?.Invoke(RENVETOTouchIDState.TouchIDStateFail, evaluateError);
                        break;
                }
            });
        }

        private static LAStatus StatusOf(NSError error)
        {
            // A null error counts as AuthenticationFailed, so it maps to NS_ERROR before a prompt
            // and to TouchIDStateFail after one.
            return error == null ? LAStatus.AuthenticationFailed : (LAStatus)(long)error.Code;
        }
    }
}
