// Stand-in for Agora's token builder (AgoraIO.Media.AccessToken): signs app id, channel, uid and a 24-hour expiry
// with HMAC-SHA256 keyed by the app certificate and gives the signature and message as one base64 string.
using System;
using System.Security.Cryptography;
using System.Text;

namespace AgoraIO.Media
{
    public class AccessToken
    {
        private const int ValidSeconds = 24 * 60 * 60;

        private readonly string _appId;
        private readonly string _appCertificate;
        private readonly string _channelName;
        private readonly string _uid;

        public AccessToken(string appId, string appCertificate, string channelName, string uid)
        {
            _appId = appId ?? string.Empty;
            _appCertificate = appCertificate ?? string.Empty;
            _channelName = channelName ?? string.Empty;
            _uid = uid ?? string.Empty;
        }

        public string build()
        {
            long issued = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            long expires = issued + ValidSeconds;
            uint salt = BitConverter.ToUInt32(RandomNumberGenerator.GetBytes(4), 0);
            var message = Encoding.UTF8.GetBytes($"{_appId}\n{_channelName}\n{_uid}\n{issued}\n{expires}\n{salt}");
            byte[] signature;
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(_appCertificate)))
            {
                signature = hmac.ComputeHash(message);
            }
            var content = new byte[signature.Length + message.Length];
            Buffer.BlockCopy(signature, 0, content, 0, signature.Length);
            Buffer.BlockCopy(message, 0, content, signature.Length, message.Length);
            return Convert.ToBase64String(content);
        }
    }
}
