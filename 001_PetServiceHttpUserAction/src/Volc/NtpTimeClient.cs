using System.Buffers.Binary;
using System.Net.Sockets;

namespace PetService.Http.Volc
{
    /// <summary>
    /// 对时: 本机时间不准时对象存储会拒绝签名
    /// </summary>
    public static class NtpTimeClient
    {
        /// <summary>
        /// Queried over UDP on port 123.
        /// </summary>
        public const string NtpServer = "time.windows.com";

        /// <summary>
        /// 网络时间减本机时间
        /// </summary>
        public static TimeSpan Offset { get; private set; }

        public static void CheckNetworkTime()
        {
            // Fire-and-forget, so callers never wait. Offset stays at its previous value, zero at
            // first, until a reply arrives.
            _ = Task.Run(async () =>
            {
                try
                {
                    using var udp = new UdpClient();
                    var request = new byte[48];
                    // Standard NTP client request header. The other 47 bytes stay zero.
                    request[0] = 0x1B;
                    await udp.SendAsync(request, NtpServer, 123);
                    // WaitAsync throws TimeoutException after 5 s, which the catch below swallows.
                    var reply = await udp.ReceiveAsync().WaitAsync(TimeSpan.FromSeconds(5));
                    // Transmit timestamp: whole seconds at byte 40, fraction at byte 44 in units
                    // of 1/2^32. For example, a fraction of 2147483648 adds 0.5 s.
                    double seconds = BinaryPrimitives.ReadUInt32BigEndian(reply.Buffer.AsSpan(40)) + BinaryPrimitives.ReadUInt32BigEndian(reply.Buffer.AsSpan(44)) / 4294967296.0;
                    // NTP counts from 1900-01-01 UTC. A positive Offset means the local clock is
                    // behind.
                    Offset = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(seconds) - DateTime.UtcNow;
                }
                catch (Exception ex) when (ex is SocketException || ex is TimeoutException)
                {
                }
            });
        }
    }
}
