// Stand-in for the gateway upload server that GatewayUploadUtils posts collected sensor data to
// (BinPost.ashx). It checks the 4-byte additive checksum the client appends, keeps each file
// under the name from the query and answers in the binary "BN" reply format: Err (0 when the
// checksum is right, 1 when not), Sid, Utc and last Crc, the sum of the reply bytes before it.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;

namespace Servers
{
    public class GatewayUploadStandIn : IStandInPart
    {
        /// <summary>
        /// The files received, by name, without their checksum.
        /// </summary>
        public ConcurrentDictionary<string, byte[]> Files { get; } = new ConcurrentDictionary<string, byte[]>();

        public bool TryHandle(HttpListenerContext ctx, string path, byte[] body)
        {
            if (!path.EndsWith("/BinPost.ashx", StringComparison.OrdinalIgnoreCase))
                return false;
            string fname = ctx.Request.QueryString["fname"] ?? "";
            string sid = ctx.Request.QueryString["sid"] ?? "";
            byte err = 1;
            if (body.Length >= 4)
            {
                uint sum = 0;
                for (int i = 0; i < body.Length - 4; i++)
                    sum += body[i];
                if (sum == BitConverter.ToUInt32(body, body.Length - 4) && fname.Length > 0)
                {
                    err = 0;
                    byte[] data = new byte[body.Length - 4];
                    Array.Copy(body, data, data.Length);
                    Files[fname] = data;
                }
            }

            var reply = new MemoryStream();
            reply.WriteByte((byte)'B');
            reply.WriteByte((byte)'N');
            reply.Write(new byte[] { 1, 1, err }, 0, 3);
            reply.WriteByte(2);
            reply.WriteByte((byte)sid.Length);
            foreach (char c in sid)
                reply.WriteByte((byte)c);
            reply.WriteByte(4);
            reply.WriteByte(4);
            reply.Write(BitConverter.GetBytes((uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds()), 0, 4);
            uint crc = 0;
            foreach (byte b in reply.ToArray())
                crc += b;
            reply.WriteByte(3);
            reply.WriteByte(4);
            reply.Write(BitConverter.GetBytes(crc), 0, 4);
            StandInServer.Reply(ctx, 200, reply.ToArray(), "application/octet-stream");
            return true;
        }
    }
}
