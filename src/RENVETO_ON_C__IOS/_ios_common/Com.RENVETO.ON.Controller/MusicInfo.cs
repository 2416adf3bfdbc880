/*
 * Constructing one starts com.renveto.on.Server on the IpAddress that NetWiFi reports.
 */
using Shared.Net;

namespace Shared
{
    /// <summary>
    /// 音乐信息：在手机WiFi地址上启动音乐文件服务
    /// </summary>
    public class MusicInfo
    {
        public MusicInfo()
        {
            com.renveto.on.Server.Start(new NetWiFi().IpAddress);
        }
    }
}
