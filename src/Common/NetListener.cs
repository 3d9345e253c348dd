using MShared.Common;
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace MManager.Common
{
    /// <summary>
    /// 网络监听器类
    /// 负责监听指定端口的 TCP 连接，接收客户端消息并进行处理
    /// 支持数据缓存功能
    /// </summary>
    public class NetListener
    {
        /// <summary>服务器 Socket 对象，监听指定端口的连接</summary>
        Socket server;

        /// <summary>监听端口，Stop 关闭 Socket 后 Start 在此端口重新监听</summary>
        readonly int port;

        /// <summary>消息接收回调委托，用于处理接收到的数据</summary>
        readonly Receiver receiver;

        /// <summary>监听线程，后台持续监听新连接</summary>
        Thread thread;

        /// <summary>数据缓存对象，用于累积接收到的字节数据</summary>
        public Cache cache = new Cache(1024);

        /// <summary>停止标志，true 表示服务已停止</summary>
        bool stopping = true;

        /// <summary>
        /// 指定端口的网络监听器构造函数
        /// </summary>
        public NetListener(int port, Receiver receiver)
        {
            this.receiver = receiver;
            this.port = port;
            server = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);  // 创建 TCP Socket
            server.Bind(new IPEndPoint(IPAddress.Parse("0.0.0.0"), port));  // 绑定到所有网卡上的指定端口
            // Up to 8 pending connections wait in the backlog while one client is being served.
            server.Listen(8);  // 同时支持 8 个待处理的连接
            Logger.Info(this, $"NetListener() socket.bind({port}).");
        }

        /// <summary>
        /// 启动网络监听服务
        /// </summary>
        public void Start()
        {
            // A second Start while listening does nothing. After Stop has closed the socket, a new
            // one is bound to the same port, as the constructor binds it.
            if (!stopping) return;
            stopping = false;
            if (server.SafeHandle.IsClosed)
                server = new NetListener(port, receiver).server;
            thread = new Thread(Listening);
            thread.Start();
        }

        /// <summary>
        /// 停止网络监听服务
        /// </summary>
        public void Stop()
        {
            stopping = true;
            // Closing the socket ends a pending accept at once and frees the port.
            server.Close();
        }

        /// <summary>
        /// 尝试连接指定 IP 和端口
        /// </summary>
        /// <returns>连接成功返回 true，否则返回 false</returns>
        public static async Task<bool> Available(string ip, int port)
        {
            try
            {
                using TcpClient tcp = new TcpClient();
                await tcp.ConnectAsync(ip, port);
                // Any failure to connect, including an invalid address, yields false.
                tcp.Close();
                return true;
            }
            catch { return false; }
        }

        /// <summary>
        /// 网络监听线程方法
        /// 持续监听新客户端连接，接受连接并处理消息
        /// </summary>
        private async void Listening()
        {
            byte[] bytes = new byte[1024];
            // This loop keeps to the socket it started on, which a later Start may replace.
            var socket = server;
            while (!stopping)
            {
                // Listening is async void, so the started thread returns at the first await and
                // the loop continues wherever the await resumes. Exceptions here never reach
                // Start, so the ones that Stop or a client cause are caught here.
                Socket client;
                try
                {
                    client = await socket.AcceptAsync();  // 异步等待新连接
                }
                catch (Exception) when (socket.SafeHandle.IsClosed)
                {
                    break;  // Stop closed the socket
                }
                // Clients are served one at a time, and the next accept waits until this client
                // sends nothing more.
                try
                {
                    ReceiveOne(client, bytes);
                }
                catch (SocketException e)
                {
                    Logger.Error(this, e);  // e.g. the client reset the connection
                }
                client.Close();
                Thread.Sleep(10);
            }

            socket.Close();  // 关闭服务器 Socket
            thread = null;   // 清除线程引用
        }

        /// <summary>
        /// 接收并处理单个客户端的消息
        /// 将接收到的字节存入缓存，并调用回调委托处理
        /// </summary>
        private void ReceiveOne(Socket client, byte[] bytes)
        {
            // Reads repeat until Receive returns 0 when the peer shuts down, or until the socket
            // reports disconnected. Each read takes at most 1024 bytes.
            for (int n = client.Connected ? client.Receive(bytes, 0, 1024, SocketFlags.None) : 0; 
                n > 0; 
                n = client.Connected ? client.Receive(bytes, 0, 1024, SocketFlags.None) : 0)
            {
                Logger.Info(this, $"ReceiveOne() count={n}");
                try
                {
                    // If a chunk does not fit, all earlier bytes are discarded rather than partly
                    // kept.
                    if (cache.Available < n)
                    {
                        cache.Clear();  // 缓存不足则清空
                    }
                    cache += (bytes, 0, n);  // 将接收的数据追加到缓存末尾
                    // The receiver sees all bytes accumulated so far, not just this chunk.
                    receiver.Invoke(cache);  // 调用回调委托处理缓存数据
                }
                catch (Exception e)
                {
                    Logger.Error(this, e);
                }
                Thread.Sleep(10);
            }
        }

        public delegate bool Receiver(Cache cache);
    }
}
