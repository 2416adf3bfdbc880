using CoreGraphics;
using Foundation;
using ObjCRuntime;
using System;
using UIKit;

namespace Shared
{
	// @interface AMPopTip : UIView
	[BaseType (typeof(UIView))]
	interface AMPopTip {
		// @property (readonly, nonatomic, strong) UIView * containerView;
		[Export ("containerView", ArgumentSemantic.Strong)]
		UIView ContainerView { get; }

		// @property (nonatomic) AMPopTipDirection direction;
		[Export ("direction", ArgumentSemantic.Assign)]
		AMPopTipDirection Direction { get; }

		// @property (nonatomic) AMPopTipEntranceAnimation entranceAnimation;
		[Export ("entranceAnimation", ArgumentSemantic.Assign)]
		AMPopTipEntranceAnimation EntranceAnimation { get; set; }

		// @property (nonatomic) AMPopTipActionAnimation actionAnimation;
		[Export ("actionAnimation", ArgumentSemantic.Assign)]
		AMPopTipActionAnimation ActionAnimation { get; set; }

		// @property (getter = isRounded, nonatomic) BOOL rounded;
		[Export ("rounded")]
		bool Rounded { [Bind ("isRounded")] get; set; }

		// @property (getter = isVisible, readonly, nonatomic) BOOL visible;
		[Export ("isVisible")]
		bool IsVisible { get; }

		// @property (getter = isAnimating, readonly, nonatomic) BOOL animating;
		[Export ("isAnimating")]
		bool IsAnimating { get; }

		// @property (copy, nonatomic) void (^appearHandler)();
		[Export ("appearHandler", ArgumentSemantic.Copy)]
		Action AppearHandler { get; set; }

		// @property (copy, nonatomic) void (^dismissHandler)();
		[Export ("dismissHandler", ArgumentSemantic.Copy)]
		Action DismissHandler { get; set; }

		// @property (copy, nonatomic) void (^tapHandler)();
		[Export ("tapHandler", ArgumentSemantic.Copy)]
		Action TapHandler { get; set; }

		// @property (copy, nonatomic) void (^entranceAnimationHandler)(void (^)());
		[Export ("entranceAnimationHandler", ArgumentSemantic.Copy)]
		Action<Action> EntranceAnimationHandler { get; set; }

		// @property (nonatomic) NSTimeInterval animationIn;
		[Export ("animationIn")]
		double AnimationIn { get; set; }

		// @property (nonatomic) NSTimeInterval animationOut;
		[Export ("animationOut")]
		double AnimationOut { get; set; }

		// @property (nonatomic) NSTimeInterval delayIn;
		[Export ("delayIn")]
		double DelayIn { get; set; }

		// @property (nonatomic) NSTimeInterval delayOut;
		[Export ("delayOut")]
		double DelayOut { get; set; }

		// @property (nonatomic) NSTimeInterval actionAnimationIn;
		[Export ("actionAnimationIn")]
		double ActionAnimationIn { get; set; }

		// @property (nonatomic) NSTimeInterval actionAnimationOut;
		[Export ("actionAnimationOut")]
		double ActionAnimationOut { get; set; }

		// @property (nonatomic) NSTimeInterval actionDelayIn;
		[Export ("actionDelayIn")]
		double ActionDelayIn { get; set; }

		// @property (nonatomic) NSTimeInterval actionDelayOut;
		[Export ("actionDelayOut")]
		double ActionDelayOut { get; set; }

		// @property (nonatomic) CGRect fromFrame;
		[Export ("fromFrame", ArgumentSemantic.Assign)]
		CGRect FromFrame { get; set; }

		// @property (nonatomic) CGPoint arrowPosition;
		[Export ("arrowPosition")]
		CGPoint ArrowPosition { get; }

		// @property (nonatomic) CGSize arrowSize;
		[Export ("arrowSize", ArgumentSemantic.Assign)]
		CGSize ArrowSize { get; set; }

		// @property (nonatomic) CGFloat radius;
		[Export ("radius")]
		nfloat Radius { get; set; }

		// @property (nonatomic) CGFloat padding;
		[Export ("padding")]
		nfloat Padding { get; set; }

		// @property (nonatomic) UIEdgeInsets edgeInsets;
		[Export ("edgeInsets", ArgumentSemantic.Assign)]
		UIEdgeInsets EdgeInsets { get; set; }

		// @property (nonatomic) CGFloat edgeMargin;
		[Export ("edgeMargin")]
		nfloat EdgeMargin { get; set; }

		// @property (nonatomic) CGFloat offset;
		[Export ("offset")]
		nfloat Offset { get; set; }

		// @property (nonatomic) CGFloat borderWidth;
		[Export ("borderWidth")]
		nfloat BorderWidth { get; set; }

		// @property (retain, nonatomic) UIColor * borderColor;
		[Export ("borderColor", ArgumentSemantic.Retain)]
		UIColor BorderColor { get; set; }

		// @property (retain, nonatomic) UIColor * popoverColor;
		[Export ("popoverColor", ArgumentSemantic.Retain)]
		UIColor PopoverColor { get; set; }

		// @property (nonatomic) CGFloat actionPulseOffset;
		[Export ("actionPulseOffset")]
		nfloat ActionPulseOffset { get; set; }

		// @property (nonatomic) CGFloat actionBounceOffset;
		[Export ("actionBounceOffset")]
		nfloat ActionBounceOffset { get; set; }

		// @property (nonatomic) CGFloat actionFloatOffset;
		[Export ("actionFloatOffset")]
		nfloat ActionFloatOffset { get; set; }

		// @property (nonatomic) UITextAlignment textAlignment;
		[Export ("textAlignment", ArgumentSemantic.Assign)]
		UITextAlignment TextAlignment { get; set; }

		// @property (retain, nonatomic) UIFont * font;
		[Export ("font", ArgumentSemantic.Retain)]
		UIFont Font { get; set; }

		// @property (retain, nonatomic) UIColor * textColor;
		[Export ("textColor", ArgumentSemantic.Retain)]
		UIColor TextColor { get; set; }

		// @property (nonatomic) BOOL shouldDismissOnTap;
		[Export ("shouldDismissOnTap")]
		bool ShouldDismissOnTap { get; set; }

		// @property (nonatomic) BOOL shouldDismissOnTapOutside;
		[Export ("shouldDismissOnTapOutside")]
		bool ShouldDismissOnTapOutside { get; set; }

		// @property (nonatomic) BOOL shouldDismissOnSwipeOutside;
		[Export ("shouldDismissOnSwipeOutside")]
		bool ShouldDismissOnSwipeOutside { get; set; }

		// @property (nonatomic) UISwipeGestureRecognizerDirection swipeRemoveGestureDirection;
		[Export ("swipeRemoveGestureDirection", ArgumentSemantic.Assign)]
		UISwipeGestureRecognizerDirection SwipeRemoveGestureDirection { get; set; }

		// -(void)showText:(NSString *)text direction:(AMPopTipDirection)direction maxWidth:(CGFloat)maxWidth inView:(UIView *)view fromFrame:(CGRect)frame duration:(NSTimeInterval)interval;
		[Export ("showText:direction:maxWidth:inView:fromFrame:duration:")]
		void ShowText (string text, AMPopTipDirection direction, nfloat maxWidth, UIView view, CGRect frame, double interval);

		// -(void)showText:(NSString *)text direction:(AMPopTipDirection)direction maxWidth:(CGFloat)maxWidth inView:(UIView *)view fromFrame:(CGRect)frame;
		[Export ("showText:direction:maxWidth:inView:fromFrame:")]
		void ShowText (string text, AMPopTipDirection direction, nfloat maxWidth, UIView view, CGRect frame);

		// -(void)showAttributedText:(NSAttributedString *)text direction:(AMPopTipDirection)direction maxWidth:(CGFloat)maxWidth inView:(UIView *)view fromFrame:(CGRect)frame duration:(NSTimeInterval)interval;
		[Export ("showAttributedText:direction:maxWidth:inView:fromFrame:duration:")]
		void ShowAttributedText (NSAttributedString text, AMPopTipDirection direction, nfloat maxWidth, UIView view, CGRect frame, double interval);

		// -(void)showAttributedText:(NSAttributedString *)text direction:(AMPopTipDirection)direction maxWidth:(CGFloat)maxWidth inView:(UIView *)view fromFrame:(CGRect)frame;
		[Export ("showAttributedText:direction:maxWidth:inView:fromFrame:")]
		void ShowAttributedText (NSAttributedString text, AMPopTipDirection direction, nfloat maxWidth, UIView view, CGRect frame);

		// -(void)showCustomView:(UIView *)customView direction:(AMPopTipDirection)direction inView:(UIView *)view fromFrame:(CGRect)frame duration:(NSTimeInterval)interval;
		[Export ("showCustomView:direction:inView:fromFrame:duration:")]
		void ShowCustomView (UIView customView, AMPopTipDirection direction, UIView view, CGRect frame, double interval);

		// -(void)showCustomView:(UIView *)customView direction:(AMPopTipDirection)direction inView:(UIView *)view fromFrame:(CGRect)frame;
		[Export ("showCustomView:direction:inView:fromFrame:")]
		void ShowCustomView (UIView customView, AMPopTipDirection direction, UIView view, CGRect frame);

		// -(void)hide;
		[Export ("hide")]
		void Hide ();

		// -(void)updateText:(NSString *)text;
		[Export ("updateText:")]
		void UpdateText (string text);

		// -(void)startActionAnimation;
		[Export ("startActionAnimation")]
		void StartActionAnimation ();

		// -(void)stopActionAnimation;
		[Export ("stopActionAnimation")]
		void StopActionAnimation ();

		// +(instancetype)popTip;
		[Static]
		[Export ("popTip")]
		AMPopTip PopTip ();
	}
}
