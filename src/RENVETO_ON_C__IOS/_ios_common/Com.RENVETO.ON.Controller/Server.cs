/*
 * Serves files from the user's Music directory over a local HTTP listener on a fixed port. Start
 * creates the listener on a background task, and only if none exists. Each accepted request calls
 * getContextCallBack, which re-arms the accept loop before handing the context to manager. manager
 * turns the request URL into a file name, confines it to the Music directory through
 * resolveMusicFile, streams the file in 1 KB chunks, and closes the request and response whatever
 * happens. Stop closes the listener and clears the shared static field, so a later Start can build
 * a new one.
 */
using System;
using System.Collections.Specialized;
using System.Text;
using System.Net;
using System.Web;
using System.Threading.Tasks;
using System.Threading;
using System.IO;

namespace com.renveto.on
{
    public class Server
    {
        public static int Port = 22222;
        private static HttpListener listener;
        /// <summary>
        /// Returns at once because setup runs on a task. A failure while creating, binding or
        /// starting the listener is logged and goes through Stop, so the field does not keep a
        /// half-started listener.
        /// </summary>
        internal static void Start(IPAddress ipAddress)
        {
            Task.Run(() =>
            {

                try
                {
                    if (listener == null)
                    {
                        listener = new HttpListener();
                        listener.AuthenticationSchemes = AuthenticationSchemes.Anonymous;
                        listener.Prefixes.Add(string.Format("http://{0}:{1}/", ipAddress.ToString(), Port));
                        listener.Start();
                        beginGetContext(listener);
                        Shared.RENVETOUtils.WriteLine("音乐服务启动成功!");
                    }
                }
                catch (Exception ex)
                {
                    Shared.RENVETOUtils.WriteLine("音乐服务启动失败!" + ex.Message);
                    Stop();
                }

            });
        }
        internal static void Stop()
        {
            if (listener != null)
            {
                try
                {
                    listener.Close();
                }
                catch
                {

                }
            }
            listener = null;
            Shared.RENVETOUtils.WriteLine("音乐服务停止!");
        }
        static string getMusicPath()
        {
            var dirs = Foundation.NSSearchPath.GetDirectories(Foundation.NSSearchPathDirectory.MusicDirectory, Foundation.NSSearchPathDomain.User, true);
            return dirs == null || dirs.Length == 0 ? "" : dirs[0];
        }
        /// <summary>
        /// Returns null for empty names and for any name whose full path falls outside the Music
        /// root. For example, "../x" resolves above the root, fails the ordinal prefix check and
        /// yields null.
        /// </summary>
        static string resolveMusicFile(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            var root = Path.GetFullPath(getMusicPath() + "/");
            var full = Path.GetFullPath(root + name);
            return full.StartsWith(root, StringComparison.Ordinal) ? full : null;
        }
        /// <summary>
        /// Returns without queuing when the listener is null or no longer listening, which ends the
        /// accept loop after Stop. If BeginGetContext throws, it waits 1 ms and retries through
        /// recursion.
        /// </summary>
        static void beginGetContext(HttpListener listerner)
        {
            try
            {
                if (listerner == null || !listerner.IsListening)
                {
                    return;
                }
                listerner.BeginGetContext(new AsyncCallback(getContextCallBack), null);
            }
            catch
            {
                Thread.Sleep(1);
                beginGetContext(listerner);
            }
        }

        static void getContextCallBack(IAsyncResult ar)
        {
            // The next accept is queued before this request is handled, so a long file transfer
            // does not block new connections.
            beginGetContext(listener);
            try
            {
                manager(listener.EndGetContext(ar));
            }
            catch
            {

            }

        }

        /// <summary>
        /// The status is set to 200 before any lookup, so a missing or rejected file gets a 200
        /// with an empty body. The finally block closes the request stream, the output stream and
        /// the response one by one, each in its own try, so one failed close does not skip the
        /// others.
        /// </summary>
        static void manager(HttpListenerContext httpListenerContext)
        {
            HttpListenerResponse response = null;
            try
            {
                response = httpListenerContext.Response;
                response.StatusCode = 200;
                response.ContentEncoding = Encoding.UTF8;
                // Only the last path segment is parsed. For "/song.mp3", the segment "song.mp3"
                // has no '=' and becomes a single value under a null key, so entry 0 is
                // "song.mp3".
                NameValueCollection nameValueCollection = HttpUtility.ParseQueryString(Path.GetFileName(httpListenerContext.Request.RawUrl));

                string filePath = nameValueCollection.Count > 0 ? resolveMusicFile(nameValueCollection[0]) : null;
                if (filePath != null && File.Exists(filePath))
                {
                    using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                    {
                        while (fs.CanRead)
                        {
                            byte[] buff = new byte[1024];
                            var len = fs.Read(buff, 0, buff.Length);
                            if (len <= 0)
                            {
                                break;
                            }
                            response.OutputStream.Write(buff, 0, len);
                        }
                    }
                }
                response.OutputStream.Flush();
                return;
            }
            catch (Exception ex)
            {
                return;
            }
            finally
            {
                try
                {
                    httpListenerContext.Request.InputStream.Close();
                }
                catch
                {

                }
                try
                {
                    response.OutputStream.Close();
                }
                catch
                {

                }
                try
                {
                    response.Close();
                }
                catch
                {

                }
            }
        }



    }
}
