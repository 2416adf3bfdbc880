using UIKit;
using Foundation;
using ObjCRuntime;
namespace Shared
{
   // @interface GlobalInfo : NSObject
   [BaseType(typeof(NSObject))]
   interface GlobalInfo
   {
      // +(id _Nonnull)sharedInstance;
      [Static]
      [Export("sharedInstance")]
      GlobalInfo SharedInstance { get; }
   }

   // @interface MyIpAddress : NSObject
   [BaseType(typeof(NSObject))]
   interface MyIpAddress
   {
      // +(NSString * _Nonnull)getCurrentLocalIP;
      [Static]
      [Export("getCurrentLocalIP")]
      string GetIPAddress();

      // +(NSString * _Nonnull)getCurrentBroadcastIP;
      [Static]
      [Export("getCurrentBroadcastIP")]
      string GetCurrentBroadcastIP();
   }
   // typedef void (^CommunSmartPlugBolck)(NSString * _Nonnull);
   delegate void CommunSmartPlugBolck(string arg0);
   // @interface WiimuSmartlink : NSObject
   [BaseType(typeof(NSObject))]
   interface WiimuSmartlink
   {
      // +(WiimuSmartlink * _Nonnull)sharedInstance;
      [Static]
      [Export("sharedInstance")]
      WiimuSmartlink SharedInstance { get; }

      // -(void)startProvision:(NSString * _Nonnull)ssidStr passwd:(NSString * _Nonnull)passwdStr result:(CommunSmartPlugBolck _Nonnull)block;
      [Export("startProvision:passwd:result:")]
      void StartProvision(string ssidStr, string passwdStr, CommunSmartPlugBolck block);

      // -(void)stopProvision:(CommunSmartPlugBolck _Nonnull)block;
      [Export("stopProvision:")]
      void StopProvision(CommunSmartPlugBolck block);
   }
}
