// Stand-in for the web portal: the encoding of the sign-in protocol as ServerInteractionModule
// expects it (EncodeRequest/DecodeResponse, an answer's first line followed by a DER signature).
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace Portal
{
    internal static class PortalProtocol
    {
        /// <summary>The password the editor encodes its requests with.</summary>
        public const string ClientPassword = "PWD_CLIENT_PLACEHOLDER";

        /// <summary>The password the editor decodes the answers with.</summary>
        public const string ServerPassword = "PWD_SERVER_PLACEHOLDER";

        public static readonly Encoding Encoding = Encoding.GetEncoding(1251);

        public static string Encode(string text, string pwd)
        {
            byte[] tmp = Encoding.GetBytes(text);
            int length = tmp.Length;
            int dist = length / 2;
            for (int i = 0; i < length; i++)
            {
                int ind = (i + dist) % length;
                int prev = (ind - 1 + length) % length;
                tmp[ind] = (byte)(tmp[ind] ^ pwd[(i + dist) % pwd.Length] ^ tmp[prev]);
            }

            var sb = new StringBuilder();
            foreach (byte b in tmp)
                sb.Append(b.ToString("x2"));
            return sb.ToString();
        }

        public static string Decode(string hex, string pwd)
        {
            byte[] tmp = new byte[hex.Length / 2];
            for (int i = 0; i < tmp.Length; i++)
                tmp[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);

            int length = tmp.Length;
            int dist = length / 2;
            for (int i = length - 1; i >= 0; i--)
            {
                int ind = (i + dist) % length;
                int prev = (ind - 1 + length) % length;
                tmp[ind] = (byte)(tmp[ind] ^ pwd[(i + dist) % pwd.Length] ^ tmp[prev]);
            }
            return Encoding.GetString(tmp);
        }

        /// <summary>
        /// Name/value pairs of an x-www-form-urlencoded body; the editor's values are hex text.
        /// </summary>
        public static Dictionary<string, string> ParseForm(string body)
        {
            var form = new Dictionary<string, string>();
            foreach (string pair in body.Split('&'))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0)
                    form[Uri.UnescapeDataString(pair.Substring(0, eq))] = Uri.UnescapeDataString(pair.Substring(eq + 1));
            }
            return form;
        }

        public static string DecodeField(Dictionary<string, string> form, string name)
        {
            string value;
            return form.TryGetValue(name, out value) && value.Length > 0 ? Decode(value, ClientPassword) : string.Empty;
        }

        /// <summary>
        /// An answer as the editor reads it: the encoded first line, then a DER-encoded DSA
        /// signature in hex. The stand-in holds no private key, so the signature is random and the
        /// editor's check refuses it.
        /// </summary>
        public static string SignedAnswer(string firstLine, string separator)
        {
            var sb = new StringBuilder(Encode(firstLine, ServerPassword));
            sb.Append(separator);
            var random = new byte[40];
            using (var rng = new RNGCryptoServiceProvider())
                rng.GetBytes(random);
            random[0] &= 0x7F;
            random[20] &= 0x7F;
            sb.Append("302c0214");
            for (int i = 0; i < 20; i++)
                sb.Append(random[i].ToString("x2"));
            sb.Append("0214");
            for (int i = 20; i < 40; i++)
                sb.Append(random[i].ToString("x2"));
            return sb.ToString();
        }
    }
}
