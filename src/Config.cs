using System;
using System.Configuration;
using System.IO;

namespace MManager
{
    internal struct Config
    {
        /// <summary>
        /// A missing key gives "" for strings and -1 for ports. A non-numeric port makes int.Parse
        /// throw on first use of Config.
        /// </summary>
        public static string Name = ConfigurationManager.AppSettings["Name"]?.ToString() ?? "";
        public static string CentralServerURL = ConfigurationManager.AppSettings["CentralServerURL"]?.ToString() ?? "";
        public static string StationHttpToken = ConfigurationManager.AppSettings["StationHttpToken"]?.ToString() ?? "";
        public static int StationHttpPort = int.Parse(ConfigurationManager.AppSettings["StationHttpPort"]?.ToString() ?? "-1");
        public static string MediaServerAccount = ConfigurationManager.AppSettings["MediaServerAccount"]?.ToString() ?? "";
        public static int TcpListenerPort = int.Parse(ConfigurationManager.AppSettings["TcpListenerPort"]?.ToString() ?? "-1");

        private static string exeDir = AppDomain.CurrentDomain.BaseDirectory;
        public static string ReceivedDataDir
        {
            get
            {
                // A relative value is appended to the exe folder, e.g. "data" becomes the base
                // directory followed by "data". A missing key gives "./".
                var dir = ConfigurationManager.AppSettings["ReceivedDataDir"]?.ToString() ?? "./";
                //判斷使用者輸入的是絕對路徑或相對路徑
                //若為絕對路徑能取得根目錄代表
                if (Path.IsPathRooted(dir))
                    return dir;
                else
                    return exeDir + dir;
            }
        }


    }

}
