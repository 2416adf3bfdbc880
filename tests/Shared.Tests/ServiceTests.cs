/*
 * Checks the shared services from inside the test process: files under Application.RootPath, the
 * image search order, the language table, the local music HTTP server, network addresses, Wi-Fi
 * joining and Wiimu provisioning, system volume notifications, the URL camera monitor, photo
 * picking and cropping, contacts and the biometric prompt. Many tests change static settings such
 * as Application.Skin, Language.CurrentLanguage, MusicServer.Port, ABAddressBook's status or
 * LAContext's answer, and put the saved values back in finally blocks so later tests start from
 * them. PhotoBytes draws an image whose colours mark each region, and Jpeg samples the saved
 * file's pixels, so a crop's size and offset can be read from a few colour checks.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AddressBook;
using AddressBookUI;
using Foundation;
using LocalAuthentication;
using Shared.IO;
using Shared.Net;
using SkiaSharp;
using UIKit;
using Xunit;
using MusicServer = com.renveto.on.Server;
using Volume = com.renveto.on.Volume;

namespace Shared.Tests
{
    public class ServiceTests
    {
        /// <summary>
        /// Binding to port 0 lets the OS choose an unused loopback port; the listener is stopped at
        /// once, so the port is free again when the caller binds it.
        /// </summary>
        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>
        /// Polls through TestApp.RunUntil until the OS table of active TCP listeners shows the port
        /// on an address the predicate accepts, and returns RunUntil's result; pass a =&gt; true
        /// for any address or IPAddress.IsLoopback for loopback only.
        /// </summary>
        static bool Listening(int port, Func<IPAddress, bool> on) => TestApp.RunUntil(() => IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners().Any(e => e.Port == port && on(e.Address)));

        /// <summary>A photo: red top half, blue bottom half, green strips 50 px wide at the left and right.</summary>
        static byte[] PhotoBytes(int w, int h)
        {
            using var bmp = new SKBitmap(w, h);
            using (var c = new SKCanvas(bmp))
            {
                // Drawing order matters: blue fills everything, red then covers the top half, and
                // the green strips go last so they lie over both halves at each side edge.
                c.Clear(SKColors.Blue);
                c.DrawRect(0, 0, w, h / 2f, new SKPaint { Color = SKColors.Red });
                c.DrawRect(0, 0, 50, h, new SKPaint { Color = SKColors.Lime });
                c.DrawRect(w - 50, 0, 50, h, new SKPaint { Color = SKColors.Lime });
            }
            // PNG keeps the colours exact, so any change seen later comes from the code under test
            // and its own JPEG encoding.
            return SKImage.FromBitmap(bmp).Encode(SKEncodedImageFormat.Png, 100).ToArray();
        }

        static UIImage Photo(int w, int h) => UIImage.LoadFromData(NSData.FromArray(PhotoBytes(w, h)));

        /// <summary>
        /// The picker that Camera and CropImage put up on BaseViewController.Instance; the tests
        /// drive it by calling PickImage or Cancel on it.
        /// </summary>
        static UIImagePickerController Picker() => (UIImagePickerController)BaseViewController.Instance.PresentedViewController;

        /// <summary>Size of the saved JPEG, and whether its pixel (x, y) is mostly red, green or blue.</summary>
        static (int w, int h) Jpeg(string path, params (int x, int y, char color)[] pixels)
        {
            var bytes = File.ReadAllBytes(path);
            // Every saved file must start with the JPEG start-of-image marker.
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, bytes.Take(2));
            using var bmp = SKBitmap.Decode(bytes);
            foreach (var (x, y, color) in pixels)
            {
                var p = bmp.GetPixel(x, y);
                // The strongest channel names the colour; on a tie red wins over green and green
                // over blue, which is enough for the pure colours PhotoBytes draws.
                var max = Math.Max(p.Red, Math.Max(p.Green, p.Blue));
                Assert.Equal(color, max == p.Red ? 'r' : max == p.Green ? 'g' : 'b');
            }
            return (bmp.Width, bmp.Height);
        }

        [Fact]
        public void HostMakesThePhonesFoldersInAnEmptyHome()
        {
            // A fresh, empty folder, so the child process has to create Documents and Music for
            // itself.
            var home = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "svc-home-" + Guid.NewGuid().ToString("N"))).FullName;
            try
            {
                // The test assembly runs as a separate dotnet process, so the child sees the new
                // HOME from its start and this process's environment stays as it was.
                var start = new System.Diagnostics.ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
                start.ArgumentList.Add(typeof(TestApp).Assembly.Location);
                start.ArgumentList.Add("svc_home.bin");
                start.Environment["HOME"] = home;
                using var app = System.Diagnostics.Process.Start(start);
                // Reading all output before WaitForExit keeps the child from blocking on a full
                // output pipe.
                var lines = app.StandardOutput.ReadToEnd().Split('\n', StringSplitOptions.RemoveEmptyEntries);
                app.WaitForExit();
                // The child's last two output lines are the Documents path, with a trailing slash,
                // and the Music path; the file named on the command line must have been written
                // into Documents.
                Assert.Equal(Path.Combine(home, "Documents") + "/", lines[^2]);
                Assert.True(File.Exists(Path.Combine(home, "Documents", "svc_home.bin")));
                Assert.Equal(Path.Combine(home, "Music"), lines[^1]);
                Assert.True(Directory.Exists(lines[^1]));
            }
            finally
            {
                Directory.Delete(home, true);
            }
        }

        [Fact]
        public void FileUtilsWritesReadsAndDeletesUnderRootPath()
        {
            TestApp.Start();
            string bin = Path.Combine(Application.RootPath, "svc_bytes.bin"), txt = Path.Combine(Application.RootPath, "svc_lines.txt");
            try
            {
                Assert.True(FileUtils.WriteFileByBytes("svc_bytes.bin", new byte[] { 1, 2, 3 }));
                // The name is padded with spaces yet is read back below as svc_lines.txt, so the
                // write trims it; the two lines come back split on the newline.
                Assert.True(FileUtils.WriteFileByInputStream(" svc_lines.txt ", new MemoryStream(Encoding.UTF8.GetBytes("one\ntwo"))));
                Assert.Equal(new byte[] { 1, 2, 3 }, FileUtils.ReadFile("svc_bytes.bin"));
                Assert.Equal(new[] { "one", "two" }, FileUtils.ReadStringList("svc_lines.txt", Encoding.UTF8));
                // PathForResource finds Shared.dll in the main bundle; "MZ" is the signature every
                // Windows PE file starts with, so this proves the stream holds the real file.
                using (var s = FileUtils.GetStreamFromResource(NSBundle.MainBundle.PathForResource("Shared", "dll")))
                    Assert.Equal("MZ", ((char)s.ReadByte()).ToString() + (char)s.ReadByte());

                // DeleteFile takes a full path, while the read and write calls take names relative
                // to RootPath.
                FileUtils.DeleteFile(bin);
                Assert.False(File.Exists(bin));
                // Reading a missing file gives an empty array or list rather than an exception; a
                // blank or null name makes a write return false.
                Assert.Empty(FileUtils.ReadFile("svc_bytes.bin"));
                Assert.Empty(FileUtils.ReadStringList("svc_bytes.bin", Encoding.UTF8));
                Assert.False(FileUtils.WriteFileByBytes("  ", new byte[1]));
                Assert.False(FileUtils.WriteFileByInputStream(null, new MemoryStream()));
            }
            finally
            {
                File.Delete(bin);
                File.Delete(txt);
            }
        }

        [Fact]
        public void ImagePathSearchGoesAbsoluteRootPathSkinFolderThenBundle()
        {
            TestApp.Start();
            var skin = Application.Skin;
            var made = new List<string>();
            // Creates the folder when needed and records both folder and file at the front of
            // made, so cleanup deletes files before the folders that hold them.
            string Put(string dir, string name, byte b)
            {
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                    made.Insert(0, dir);
                }
                var p = Path.Combine(dir, name);
                File.WriteAllBytes(p, new[] { b });
                made.Insert(0, p);
                return p;
            }
            try
            {
                var abs = Put(Path.GetTempPath(), "svc_abs.png", 1);
                // An absolute path that exists comes back unchanged.
                Assert.Equal(abs, FileUtils.GetImageFilePath(abs));
                var root = Put(Application.RootPath, "svc_root.png", 2);
                Assert.Equal(root, FileUtils.GetImageFilePath("svc_root.png"));
                Assert.Equal(new byte[] { 2 }, FileUtils.ReadImage1("svc_root.png"));

                // With no skin set, the image folder used below is Phone: first the copy beside
                // the test binaries is found, then a copy under RootPath/Phone takes precedence
                // over it.
                Application.Skin = null;
                var bundle = Put(Path.Combine(AppContext.BaseDirectory, "Phone"), "svc_img.png", 3);
                Assert.Equal(bundle, FileUtils.GetImageFilePath("svc_img.png"));
                var phone = Put(Path.Combine(Application.RootPath, "Phone"), "svc_img.png", 4);
                Assert.Equal(phone, FileUtils.GetImageFilePath("svc_img.png"));
                // ReadImage1 still returns the bundle copy's byte 3 while GetImageFilePath prefers
                // the RootPath copy holding 4, so the two calls do not share one search order.
                Assert.Equal(new byte[] { 3 }, FileUtils.ReadImage1("svc_img.png"));
                Application.Skin = "svc_skin";
                // Once a skin is set, RootPath/<skin> comes before the Phone copies.
                var skinned = Put(Path.Combine(Application.RootPath, "svc_skin"), "svc_img.png", 5);
                Assert.Equal(skinned, FileUtils.GetImageFilePath("svc_img.png"));

                // An unknown or null name gives an empty path and no bytes.
                Assert.Equal("", FileUtils.GetImageFilePath("svc_none.png"));
                Assert.Equal("", FileUtils.GetImageFilePath(null));
                Assert.Empty(FileUtils.ReadImage1("svc_none.png"));
            }
            finally
            {
                Application.Skin = skin;
                foreach (var p in made)
                    if (File.Exists(p)) File.Delete(p); else Directory.Delete(p);
            }
        }

        [Fact]
        public void LanguageReadsTheSectionOfTheCurrentLanguage()
        {
            var ini = Path.Combine(AppContext.BaseDirectory, "Language.ini");
            var current = Language.CurrentLanguage;
            try
            {
                // Key 11 comes before key 1 in the English section, so the assertion on
                // StringByID(1) shows the lookup matches the whole key and does not stop at a line
                // whose key merely starts with 1.
                File.WriteAllText(ini, "[English]\n11=Eleven\n1=Hello\n2=Bye\n[Chinese]\n1=你好\n");
                // UpdateLanguage rereads the file; the sections are listed in file order.
                Language.UpdateLanguage();
                Language.CurrentLanguage = "English";
                Assert.Equal(new[] { "English", "Chinese" }, Language.GetAllLanguage());
                Assert.Equal("Hello", Language.StringByID(1));
                Assert.Equal("", Language.StringByID(3));
                Language.CurrentLanguage = "Chinese";
                Assert.Equal("你好", Language.StringByID(1));
                // Chinese has no key 2, and the result is empty rather than the English text.
                Assert.Equal("", Language.StringByID(2));

                File.Delete(ini);
                // With the file gone, every lookup is empty and there are no languages.
                Language.UpdateLanguage();
                Assert.Equal("", Language.StringByID(1));
                Assert.Empty(Language.GetAllLanguage());
            }
            finally
            {
                File.Delete(ini);
                Language.CurrentLanguage = current;
                Language.UpdateLanguage();
            }
        }

        [Fact]
        public void MusicServerServesOnlyFilesOfTheMusicFolder()
        {
            TestApp.Start();
            var port = MusicServer.Port;
            // Waits for the server started at launch, on any address, before stopping it, so the
            // test does not race that start.
            Listening(port, a => true); // the launch's start has run
            MusicServer.Stop();
            var music = NSSearchPath.GetDirectories(NSSearchPathDirectory.MusicDirectory, NSSearchPathDomain.User, true)[0];
            var madeDir = !Directory.Exists(music);
            // The second file sits in the Music folder's parent, one level outside what the server
            // may hand out.
            string song = Path.Combine(music, "svc_song.mp3"), outside = Path.Combine(Path.GetDirectoryName(music), "svc_secret.txt");
            // 3000 bytes counting 0..255 over and over, so the byte-exact comparison catches a
            // truncated or shifted body.
            var bytes = Enumerable.Range(0, 3000).Select(i => (byte)i).ToArray();
            try
            {
                Directory.CreateDirectory(music);
                File.WriteAllBytes(song, bytes);
                File.WriteAllText(outside, "secret");
                MusicServer.Port = FreePort();
                // Bound to loopback on a free port so the test does not depend on the network.
                MusicServer.Start(IPAddress.Loopback);
                Assert.True(Listening(MusicServer.Port, IPAddress.IsLoopback));
                using var http = new HttpClient();
                byte[] Get(string name) => http.GetByteArrayAsync($"http://127.0.0.1:{MusicServer.Port}/?name={name}").Result;

                Assert.Equal(bytes, Get("svc_song.mp3"));
                // %2F is an encoded slash, so this name climbs to the parent folder; the server
                // answers with an empty body instead of the file there, as it does for a missing
                // song.
                Assert.Empty(Get("..%2Fsvc_secret.txt"));
                Assert.Empty(Get("svc_none.mp3"));
                MusicServer.Stop();
                // Once stopped, nothing answers on the port and the request throws.
                Assert.ThrowsAny<Exception>(() => Get("svc_song.mp3"));
            }
            finally
            {
                MusicServer.Stop();
                MusicServer.Port = port;
                // Restores the saved port and starts the server again on the address NetWiFi
                // reports.
                MusicServer.Start(new NetWiFi().IpAddress);
                File.Delete(song);
                File.Delete(outside);
                if (madeDir)
                    Directory.Delete(music);
            }
        }

        [Fact]
        public void NetWiFiReportsThisMachinesAddressAndBroadcast()
        {
            var wifi = new NetWiFi();
            // The machine's IPv4 addresses on interfaces that are up, leaving loopback out.
            var ours = NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                .Where(a => a.Address.AddressFamily == AddressFamily.InterNetwork).ToList();
            if (ours.Count == 0)
            {
                Assert.Equal(IPAddress.Loopback, wifi.IpAddress);
                Assert.Equal(IPAddress.Broadcast, wifi.BroadcastIpAddress);
                return;
            }
            // NetWiFi.GetIPAddress picks one of those addresses as a string; its mask is then used
            // to check the broadcast address.
            var info = ours.First(a => a.Address.ToString() == NetWiFi.GetIPAddress());
            Assert.Equal(info.Address, wifi.IpAddress);
            byte[] ip = info.Address.GetAddressBytes(), mask = info.IPv4Mask.GetAddressBytes(), bc = wifi.BroadcastIpAddress.GetAddressBytes();
            for (int i = 0; i < 4; i++)
            {
                Assert.Equal(ip[i] & mask[i], bc[i] & mask[i]); // same network
                Assert.Equal(255, bc[i] | mask[i]);             // all host bits set
            }
        }

        [Fact]
        public void ConnectToWifiJoinsAndRefusesABadPassphrase()
        {
            var results = new List<bool>();
            // Each call reports through the callback; joining makes the network's name the one
            // WiimuUPnP.SSID reports.
            WifiUtil.Instance.ConnectToWifi(results.Add, "SvcHome", "password123");
            Assert.Equal("SvcHome", WiimuUPnP.SSID);
            WifiUtil.Instance.ConnectToWifi(results.Add, "SvcHome", "password123"); // already on it
            // The short passphrase is refused with false and the joined network stays SvcHome.
            WifiUtil.Instance.ConnectToWifi(results.Add, "SvcOther", "short");
            Assert.Equal(new[] { true, true, false }, results);
            Assert.Equal("SvcHome", WiimuUPnP.SSID);
        }

        [Fact]
        public void WiimuProvisioningReportsTheDeviceOrTimeOut()
        {
            // Provisioning takes its network name from the network joined here, so this call must
            // come before WiimuUPnP.Start.
            WifiUtil.Instance.ConnectToWifi(null, "SvcWiimu", "wiimu-pass");
            Assert.Equal("SvcWiimu", WiimuUPnP.SSID);
            var sdk = WiimuSmartlink.SharedInstance;
            var answers = new ConcurrentQueue<string>();

            WiimuUPnP.Start("wiimu-pass", answers.Enqueue);
            Assert.Equal(("SvcWiimu", "wiimu-pass"), (sdk.ProvisionSsid, sdk.ProvisionPassword));
            // While provisioning runs, a device answer is accepted and handed to the callback.
            Assert.True(sdk.DeviceAnswered("device-ok"));
            Assert.Equal(new[] { "device-ok" }, answers);

            WiimuUPnP.Start("wiimu-pass", answers.Enqueue);
            // After Stop, a late answer is refused and reaches no callback.
            WiimuUPnP.Stop();
            Assert.False(sdk.DeviceAnswered("late"));

            var started = DateTime.Now;
            WiimuUPnP.Start("wiimu-pass", answers.Enqueue);
            // No device answers this time, so the second entry must be TimeOut, arriving after
            // about 30 seconds; 35 s bounds the wait.
            Assert.True(SpinWait.SpinUntil(() => answers.Count == 2, 35000));
            Assert.Equal("TimeOut", answers.Last());
            Assert.InRange((DateTime.Now - started).TotalSeconds, 29.5, 35);
            Assert.False(sdk.IsProvisioning);
        }

        [Fact]
        public void VolumeIgnoresOtherCategoriesAndTheVolumeItSet()
        {
            TestApp.Start();
            var slider = BaseViewController.MPVolumeView.Subviews.OfType<UISlider>().Single();
            // Sets the system slider to 0.5 without animation, as the starting volume.
            slider.SetValue(0.5f, false);
            var reported = new List<int>();
            var old = Volume.VolumeChange;
            Volume.VolumeChange = reported.Add;
            // Posts the system volume notification with an audio category and a volume string from
            // 0 to 1.
            void Post(string category, string volume) => NSNotificationCenter.DefaultCenter.PostNotificationName("AVSystemController_SystemVolumeDidChangeNotification", null,
                NSDictionary.FromObjectsAndKeys(new object[] { category, volume }, new object[] { "AVSystemController_AudioCategoryNotificationParameter", "AVSystemController_AudioVolumeNotificationParameter" }));
            try
            {
                // "0.30" is reported as 30, a percentage.
                Post("Audio/Video", "0.30");
                Assert.Equal(30, reported.Last());
                // A hardware change came moments ago, so setting MusicVolume within the next 2 s
                // is ignored and the slider keeps 0.5; after 2.1 s the same call moves it to 0.8.
                Volume.MusicVolume = 80; // within 2 s of a hardware change: left alone
                Assert.Equal(0.5f, slider.Value);
                TestApp.Run(2.1);
                Volume.MusicVolume = 80;
                Assert.Equal(0.8f, slider.Value);

                reported.Clear();
                // Ringtone changes are ignored, and "0.80" equals the 80 this code set itself, so
                // it is not reported back; 0.81 differs and comes through.
                Post("Ringtone", "0.60");
                Post("Audio/Video", "0.80");
                Assert.Empty(reported);
                Post("Audio/Video", "0.81");
                Assert.Equal(81, reported.Last());
            }
            finally
            {
                Volume.VolumeChange = old;
            }
        }

        [Fact]
        public void UrlMonitorShowsTheImageFetchedWithBasicAuth()
        {
            var page = TestApp.Start();
            var png = PhotoBytes(120, 60);
            var prefix = $"http://127.0.0.1:{FreePort()}/";
            using var http = new HttpListener();
            http.Prefixes.Add(prefix);
            http.Start();
            int served = 0;
            // The value a client sends for Basic auth: "Basic " plus base64 of user:password.
            var expected = "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes("admin:s3cret"));
            Task.Run(() =>
            {
                // Runs until the listener stops; GetContext then throws, and the empty catch ends
                // that pass quietly.
                while (http.IsListening)
                {
                    try
                    {
                        var c = http.GetContext();
                        // Only the right path with the right credentials gets the image; anything
                        // else gets 401 and is not counted.
                        var ok = c.Request.Url.AbsolutePath == "/cam.png" && c.Request.Headers["Authorization"] == expected;
                        c.Response.StatusCode = ok ? 200 : 401;
                        if (ok)
                            c.Response.OutputStream.Write(png, 0, png.Length);
                        c.Response.Close();
                        if (ok)
                            Interlocked.Increment(ref served);
                    }
                    catch { }
                }
            });
            var monitor = new UrlMonitor { X = 0, Y = 0, Width = 200, Height = 100, URL = prefix + "cam.png", UserName = "admin", Password = "s3cret" };
            page.AddChidren(monitor);
            var view = (UIImageView)monitor.RealView;
            monitor.Start();
            try
            {
                Assert.True(TestApp.RunUntil(() => view.Image != null));
                // The 120x60 image is shown as 60x120, turned upright.
                Assert.Equal((60, 120), ((int)view.Image.Size.Width, (int)view.Image.Size.Height)); // turned upright for the phone
            }
            finally
            {
                monitor.Stop();
            }
            // After Stop, 0.3 s lets a fetch already in flight finish; no further fetches may be
            // served in the next 0.5 s.
            TestApp.Run(0.3);
            var count = served;
            TestApp.Run(0.5);
            Assert.Equal(count, served);
        }

        [Fact]
        public void CameraSavesThePickedPhotoCroppedTo16By9()
        {
            TestApp.Start();
            string path = "unset", file = Path.Combine(Application.RootPath, "svc_camera.jpg");
            try
            {
                // Picks from the photo library and saves under RootPath with the given name; the
                // callback gets the full path.
                Camera.SelectPicture(p => path = p, "svc_camera.jpg");
                Assert.Equal(UIImagePickerControllerSourceType.PhotoLibrary, Picker().SourceType);
                Picker().PickImage(Photo(320, 120));
                Assert.Null(BaseViewController.Instance.PresentedViewController);
                Assert.Equal(file, path);
                // 16:9 on a 320x120 photo keeps the height and gives 120*16/9 = 213.3, so 213
                // wide; x=2 is red rather than green, so about 53 px are cut from each side, past
                // the 50-px strips.
                Assert.Equal((213, 120), Jpeg(path, (2, 30, 'r'), (106, 30, 'r'), (106, 90, 'b')));

                // With false the photo is saved uncropped, so the green strip is still at x=2.
                Camera.SelectPicture(p => path = p, "svc_camera.jpg", false);
                Picker().PickImage(Photo(320, 120));
                Assert.Equal((320, 120), Jpeg(path, (2, 30, 'g'), (160, 30, 'r'), (160, 90, 'b')));

                Camera.TakePicture(p => path = p, "svc_camera.jpg");
                Assert.Equal(UIImagePickerControllerSourceType.Camera, Picker().SourceType);
                // Cancelling dismisses the camera picker and calls back with null.
                Picker().Cancel();
                Assert.Null(path);
                Assert.Null(BaseViewController.Instance.PresentedViewController);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void CropImageSavesTheRatioAskedFor()
        {
            TestApp.Start();
            string path = "unset", file = Path.Combine(Application.RootPath, "svc_crop.jpg");
            try
            {
                CropImage.SelectPicture(p => path = p, "svc_crop.jpg", 4, 3);
                Picker().PickImage(Photo(300, 300));
                Assert.Equal(file, path);
                // 4:3 on a 300x300 photo keeps the width and gives 300*3/4 = 225 high; y=60 still
                // lies in the red half and y=170 in the blue.
                Assert.Equal((300, 225), Jpeg(path, (150, 60, 'r'), (150, 170, 'b')));

                // A ratio of 0:0 means square: 120x120 from the middle of 320x120, so x=2 is red.
                CropImage.SelectPicture(p => path = p, "svc_crop.jpg", 0, 0); // no ratio: square
                Picker().PickImage(Photo(320, 120));
                Assert.Equal((120, 120), Jpeg(path, (2, 30, 'r')));

                CropImage.SelectPicture(p => path = p, "svc_crop.jpg", 4, 3); // shot upright: pixels lie sideways
                Picker().PickImage(UIImage.FromImage(Photo(300, 300).CGImage, 1, UIImageOrientation.Right));
                // With orientation Right the saved JPEG is 225 wide and 300 tall, the sides of the
                // 4:3 crop swapped.
                Assert.Equal((225, 300), Jpeg(path));

                CropImage.TakePicture(p => path = p, "svc_crop.jpg", 16, 9);
                Assert.Equal(UIImagePickerControllerSourceType.Camera, Picker().SourceType);
                Picker().Cancel();
                Assert.Null(path);
                Assert.Null(BaseViewController.Instance.PresentedViewController);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void ContactsPickerGivesNameAndPlainPhone()
        {
            TestApp.Start();
            var (status, action) = (ABAddressBook.AuthorizationStatus, Contacts.ContactAction);
            (string name, string phone) got = ("unset", "unset");
            Contacts.ContactAction = (n, p) => got = (n, p);
            try
            {
                ABAddressBook.AuthorizationStatus = ABAuthorizationStatus.Authorized;
                Contacts.Open();
                var person = new ABPerson { FirstName = "San", LastName = "Zhang" };
                // The empty first number is passed over, and the separators of the next one are
                // stripped.
                person.SetPhones("", "138-0013 8000", "139");
                Assert.True(((ABPeoplePickerNavigationController)BaseViewController.Instance.PresentedViewController).SelectPerson(person));
                // The name is given as last name, a space, then first name.
                Assert.Equal(("Zhang San", "13800138000"), got);
                Assert.Null(BaseViewController.Instance.PresentedViewController);
            }
            finally
            {
                ABAddressBook.AuthorizationStatus = status;
                Contacts.ContactAction = action;
            }
        }

        [Fact]
        public void ContactsDeniedRefusedOrCancelledGiveNulls()
        {
            TestApp.Start();
            var (status, grants, action) = (ABAddressBook.AuthorizationStatus, ABAddressBook.UserGrantsAccess, Contacts.ContactAction);
            var got = new List<(string, string)>();
            Contacts.ContactAction = (n, p) => got.Add((n, p));
            try
            {
                ABAddressBook.AuthorizationStatus = ABAuthorizationStatus.Denied;
                // Denied access calls back with two nulls without showing a picker, and so does a
                // first request the user refuses.
                Contacts.Open();
                ABAddressBook.AuthorizationStatus = ABAuthorizationStatus.NotDetermined;
                ABAddressBook.UserGrantsAccess = false;
                Contacts.Open();
                Assert.Null(BaseViewController.Instance.PresentedViewController);
                Assert.Equal(new (string, string)[] { (null, null), (null, null) }, got);

                ABAddressBook.AuthorizationStatus = ABAuthorizationStatus.NotDetermined;
                ABAddressBook.UserGrantsAccess = true;
                Contacts.Open();
                // After access is granted the picker shows; Cancel adds a third callback with two
                // nulls.
                Assert.True(((ABPeoplePickerNavigationController)BaseViewController.Instance.PresentedViewController).Cancel());
                Assert.Equal(3, got.Count);
                Assert.Equal((null, null), got.Last());
            }
            finally
            {
                ABAddressBook.AuthorizationStatus = status;
                ABAddressBook.UserGrantsAccess = grants;
                Contacts.ContactAction = action;
            }
        }

        [Fact]
        public void TouchIDReportsWhatTheSensorAnswers()
        {
            var states = new List<TouchIDUtils.TouchIDState>();
            EventHandler<TouchIDUtils.TouchIDState> handler = (s, e) => states.Add(e);
            TouchIDUtils.Instance.OnRENVETOTouchIDStateBackEvent += handler;
            try
            {
                Assert.Equal(TouchIDUtils.TouchIDSupperType.None, TouchIDUtils.getTouchIDSupperType());
                // With nothing enrolled the support type is None and a prompt reports NotSupport
                // at once.
                TouchIDUtils.Instance.showTouchIDWithDescribe(null, null);
                LAContext.EnrolledBiometry = LABiometryType.TouchId;
                // With Touch ID enrolled, the answer set here becomes the prompt's result,
                // reported as Success.
                LAContext.Answer = LAStatus.Success;
                Assert.Equal(TouchIDUtils.TouchIDSupperType.TouchID, TouchIDUtils.getTouchIDSupperType());
                TouchIDUtils.Instance.showTouchIDWithDescribe("Password", "Unlock");
                Assert.Equal(new[] { TouchIDUtils.TouchIDState.NotSupport, TouchIDUtils.TouchIDState.Success }, states);
            }
            finally
            {
                TouchIDUtils.Instance.OnRENVETOTouchIDStateBackEvent -= handler;
                LAContext.EnrolledBiometry = LABiometryType.None;
                LAContext.Answer = null;
            }
        }

        [Fact]
        public void TouchIDFaceFallbackLockoutAndALateAnswer()
        {
            var states = new List<TouchIDUtils.TouchIDState>();
            EventHandler<TouchIDUtils.TouchIDState> handler = (s, e) => states.Add(e);
            TouchIDUtils.Instance.OnRENVETOTouchIDStateBackEvent += handler;
            try
            {
                LAContext.EnrolledBiometry = LABiometryType.FaceId;
                Assert.Equal(TouchIDUtils.TouchIDSupperType.FaceID, TouchIDUtils.getTouchIDSupperType());
                // A null answer leaves the prompt waiting, so nothing is reported yet.
                LAContext.Answer = null; // nobody at the sensor yet
                TouchIDUtils.Instance.showTouchIDWithDescribe(null, null);
                Assert.Empty(states);
                // Setting the answer while the prompt waits delivers it: UserFallback arrives as
                // InputPassword. The lockout set next finds no prompt waiting and is reported only
                // by the next prompt, as TouchIDLockout.
                LAContext.Answer = LAStatus.UserFallback;
                LAContext.Answer = LAStatus.BiometryLockout;
                TouchIDUtils.Instance.showTouchIDWithDescribe(null, null);
                Assert.Equal(new[] { TouchIDUtils.TouchIDState.InputPassword, TouchIDUtils.TouchIDState.TouchIDLockout }, states);
            }
            finally
            {
                TouchIDUtils.Instance.OnRENVETOTouchIDStateBackEvent -= handler;
                LAContext.EnrolledBiometry = LABiometryType.None;
                LAContext.Answer = null;
            }
        }
    }
}
