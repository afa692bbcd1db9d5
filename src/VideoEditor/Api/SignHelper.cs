/*
 * Holds one DSA key and uses it to sign and check license data. CreateKey, ImportKey or
 * GetPrivateKey must set the key before Sign, Verify or any check runs. CreateSerials signs 1000
 * fixed 20-byte payloads and writes each signature as a line of hex words; CheckSignature tries a
 * signature of that form against 1000 checkers. CheckKeyToServer posts a key, a random five-digit
 * number, an email and a volume serial to a web service. It then takes the hex reply as a
 * DER-encoded DSA signature, converts it to the 40-byte r‖s form, and verifies it over the SHA-1
 * hash of "RegisterSuccess" plus that number.
 */
namespace VideoEditor.Api
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Security.Cryptography;
    using System.Text;
    using System.Runtime.InteropServices;

    using VideoEditor.Log;

    public class SignHelper
    {
        /// <summary>
        /// Number of serials CreateSerials writes and number of checkers CheckSignature builds, one
        /// per index 0–999.
        /// </summary>
        private const short MaxSerialCount = 1000;
        private DSASignatureDeformatter _deformatter;

        private DSACryptoServiceProvider dsa;

        [DllImport("kernel32.dll", EntryPoint = "GetVolumeInformation")]
        private static extern long GetVolumeInformation(
          string PathName,
          StringBuilder VolumeNameBuffer,
          uint VolumeNameSize,
          ref uint VolumeSerialNumber,
          ref uint MaximumComponentLength,
          ref uint FileSystemFlags,
          StringBuilder FileSystemNameBuffer,
          uint FileSystemNameSize);


        public DSASignatureDeformatter Deformatter
        {
            // Created lazily over the key held at first access. A key imported or created
            // afterwards does not replace the key inside this cached deformatter, though Verify
            // and Sign do pick it up.
            get { return _deformatter ?? (_deformatter = new DSASignatureDeformatter(dsa)); }
        }

        public void CreateKey()
        {
            dsa = new DSACryptoServiceProvider();
            // Asks the CSP to keep the key in its container rather than discard it when the
            // provider is disposed.
            dsa.PersistKeyInCsp = true;
        }

        public void ExportPublicKey(string keyFile)
        {
            var sw = new StreamWriter(keyFile);
            // Passing false writes only the public parameters to the XML.
            sw.Write(dsa.ToXmlString(false));
            sw.Close();
        }

        public void ExportPrivateKey(string keyFile)
        {
            var sw = new StreamWriter(keyFile);
            // Passing true includes the private parameters, so this file can also sign.
            sw.Write(dsa.ToXmlString(true));
            sw.Close();
        }

        public void ImportKey(string keyFile)
        {
            using (var sr = new StreamReader(keyFile))
            {
                ImportKey(sr);
            }
        }

        public void ImportKey(StreamReader sr)
        {
            // A fresh provider is created first, so the XML key fully replaces any key held
            // before.
            dsa = new DSACryptoServiceProvider();

            string keytxt = sr.ReadToEnd();
            dsa.FromXmlString(keytxt);
            dsa.PersistKeyInCsp = true;
        }

        public void GetPrivateKey()
        {
            dsa = new DSACryptoServiceProvider();
            
            dsa.PersistKeyInCsp = true;
        }


        public byte[] Sign(byte[] data)
        {
            // A new formatter is built on each call, so it always uses the current key.
            var f = new DSASignatureFormatter(dsa);

            return f.CreateSignature(data);
        }

        public bool Verify(byte[] data, byte[] signature)
        {
            var f = new DSASignatureDeformatter(dsa);
            return f.VerifySignature(data, signature);
        }

        public bool CheckSignature(byte[] signature)
        {
            // Each checker gets the shared deformatter, its own index 0–999 and the same signature
            // bytes.
            var checks = new SignChecker[MaxSerialCount];
            for (short i = 0; i < checks.Length; i++)
            {
                checks[i] = new SignChecker(Deformatter, i, signature);
            }

            // Any returns true as soon as one checker's Check succeeds, and false only if all 1000
            // fail.
            return checks.AsParallel().Any(checker => checker.Check());
        }

        public bool CheckSignature(string signatureText)
        {
            // Expects the line format CreateSerials writes, such as "0A 1B ... 3F ". The trailing
            // space yields an extra empty word, and only the first 40 words are read.
            string[] words = signatureText.Split(new[] { ' ' });
            if (words.Length < 40)
                return false;

            var vsign = new byte[40];
            try
            {
                for (int i = 0; i < 40; i++)
                {
                    // Each word is parsed as hex, so "0A" becomes 10. A word that is not a hex
                    // byte throws; the exception is logged and the method returns false.
                    vsign[i] = byte.Parse(words[i], System.Globalization.NumberStyles.HexNumber);
                }
            }
            catch (Exception ex)
            {
                VideoEditorLog.WriteException(ex);
                return false;
            }

            return CheckSignature(vsign);
        }

        public bool CheckSignatureAnyData(string signatureText, string magic)
        {
            // Unlike CheckSignature(string), there is no try/catch here, so a non-hex word throws
            // FormatException to the caller.
            string[] words = signatureText.Split(new[] { ' ' });
            if (words.Length < 40)
                return false;

            var vsign = new byte[40];
            int i;
            for (i = 0; i < 40; i++)
            {
                vsign[i] = byte.Parse(words[i], System.Globalization.NumberStyles.HexNumber);
            }

            // Uses a single checker with index 0 and compares against the magic string instead of
            // the 1000 serial payloads.
            SignChecker check = new SignChecker(Deformatter, 0, vsign);
            return check.CheckAnyData(magic);
            
        }


        public void CreateSerials(StreamWriter writer)
        {
            // Create 1000 serial with signature DSAWithSHA1
            for (int k = 0; k < MaxSerialCount; k++)
            {
                // The DSA formatter signs its input as a SHA-1 hash value, so the payload is
                // exactly 20 bytes.
                var DataToSign = new byte[20];
                int i;
                for (i = 0; i < 10; i++)
                {
                    // Writes k as two little-endian bytes, repeated ten times. For example, k =
                    // 258 gives 02 01 02 01 … 02 01.
                    DataToSign[i*2] = (byte) (k & 0x0ff);
                    DataToSign[i*2 + 1] = (byte) (k>>8 & 0x0ff);
                }

                byte[] Signature = Sign(DataToSign);
                // Each signature byte becomes two uppercase hex digits followed by a space. A
                // 40-byte signature gives 40 words.
                string sig = Signature.Aggregate("", (current, b) => current + string.Format("{0:X2} ", b));
                writer.WriteLine(sig);
            }
        }
        public string SignAnyData(string val)
        {
            // DataToSign - в однобайтном кодировании
            var cod = Encoding.GetEncoding(1251);
            // These bytes go straight to the formatter as the hash value, so the encoded text must
            // be 20 bytes long for signing to succeed.
            byte[] DataToSign = cod.GetBytes(val);

            byte[] Signature = Sign(DataToSign);
            string sig = Signature.Aggregate("", (current, b) => current + string.Format("{0:X2} ", b));
            return sig;
        }
        public string SignAnyData(string val, int length)
        {
            // Keeps at most the first length characters. For example, "ABCDEF" with length 4 gives
            // "ABCD", and shorter text is unchanged. A negative length makes Substring throw.
            int wlength = val.Length;
            if (wlength > length)
                wlength = length;

            val = val.Substring(0, wlength);
            return SignAnyData(val);
        }

        private string GetVolumeSerial(string strDriveLetter)
        {
            uint serNum = 0;
            uint maxCompLen = 0;
            var volLabel = new StringBuilder(256); // Label
            uint volFlags = 0;
            var fsName = new StringBuilder(256);
            // "C" becomes "C:\", the root path form the volume query expects.
            strDriveLetter += @":\";
            // The call's return value is not checked. If the query fails, serNum stays 0 and the
            // result is "0".
            GetVolumeInformation(strDriveLetter, volLabel, (uint)volLabel.Capacity, ref serNum, ref maxCompLen, ref volFlags, fsName, (uint)fsName.Capacity);

            return Convert.ToString(serNum);

        }
        /// <summary>
        /// Code page 1251 encodes the POST body in CheckKeyToServer.
        /// </summary>
        private static readonly Encoding encoding = Encoding.GetEncoding(1251);

        public bool CheckKeyToServer(string key, string email)
        {
            var req = (HttpWebRequest)WebRequest.Create("http://services.calmeno.tv/keys/register.php");
            req.ContentType = "application/x-www-form-urlencoded";
            req.Method = "POST";
            req.KeepAlive = true;

            
            var nonceBytes = new byte[4];
            using (var rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(nonceBytes);
            }
            // A random 32-bit value is reduced to 0–99999 and zero-padded to five digits. For
            // example, 1234 becomes "01234". The server must sign this value back, so a reply is
            // bound to this request.
            string n = (BitConverter.ToUInt32(nonceBytes, 0) % 100000).ToString("D5");
            string info = string.Empty;
            try
            {
                info = GetVolumeSerial("C");
                // A result shorter than three characters, such as "0" from a failed query on C, is
                // treated as unusable, so drive D is tried instead.
                if (info.Length < 3)
                {
                    info = GetVolumeSerial("D");
                }
            }
            catch (Exception ex)
            {
                VideoEditorLog.WriteException(ex);
                return false;
            }


            string s = string.Format("key={0}&magicnumber={1}&username={2}&userinfo={3}",
                                     key, n, email, info);

            byte[] context = encoding.GetBytes(s);

            // The length must be set before the request stream is opened.
            req.ContentLength = context.Length;


            using (Stream requestStream = req.GetRequestStream())
            {
                requestStream.Write(context, 0, context.Length);
                requestStream.Close();
            }


            string responseText = string.Empty;
            var request = new List<byte>();
            int n1 = 1;
            // Network or HTTP errors from GetResponse are not caught here and propagate to the
            // caller.
            using (var resp = (HttpWebResponse)req.GetResponse()) // Дождаться результата
            {
                using (var reader = new StreamReader(resp.GetResponseStream()))
                {
                    responseText = reader.ReadToEnd();

                }
            }

            string test = string.Empty;
            foreach (char ch in responseText)
            {
                test += ch;
                // Characters are taken in pairs, and each pair is parsed as one hex byte. For
                // example, "302C" gives 0x30, 0x2C. A trailing odd character is dropped.
                if (n1 % 2 == 0)
                {
                    request.Add(Byte.Parse(test, System.Globalization.NumberStyles.HexNumber));
                    test = string.Empty;
                }
                n1++;

            }

            // Тестовый вариант - перевести подпись (список bytes из сервера) в подпись, удобную для проверки

            byte[] sig = ConvertToP1363Signature(request.ToArray());

            // проверка подписи
            var ddd = new DSASignatureDeformatter(dsa);

            var u = new UTF8Encoding();
            // The expected signed message is "RegisterSuccess" followed by the same five-digit
            // number that was sent. Its SHA-1 hash is what the server's signature must cover.
            byte[] forSHA = u.GetBytes("RegisterSuccess" + n);

            var mm = new SHA1Managed();
            byte[] DataToSign = mm.ComputeHash(forSHA);
            // Succeeds only if the current key matches the key that produced the server's
            // signature.
            bool good = ddd.VerifySignature(DataToSign, sig);

            if (good)
            {
                return true;
            }
            return false;

        }

        private byte[] ConvertToP1363Signature(byte[] ASN1Sig)
        {
            // Separate into components r and s

            var parser = new AsnParser(ASN1Sig);
            // Steps into the outer sequence, then takes the next two integers as r and s.
            parser.NextSequence();	// value
            byte[] rb = parser.NextInteger();
            byte[] sb = parser.NextInteger();
            // The result is r in bytes 0–19 and s in bytes 20–39, each right-aligned in its
            // 20-byte half.
            var ss = new byte[40];

            // An r longer than 21 bytes, or 21 bytes without a leading zero, is skipped and its
            // half stays all zero, so verification will fail.
            if (!(rb.Length > 21))
            {
                if (!(rb.Length == 21 && rb[0] != 0))
                {
                    if (rb.Length == 21)
                    {
                        // A 21-byte DER integer carries a leading zero sign byte, which is
                        // dropped.
                        Array.Copy(rb, 1, ss, 0, 20);
                    }
                    else if (rb.Length == 20)
                    {
                        Array.Copy(rb, 0, ss, 0, 20);
                    }
                    else
                    {
                        int n = rb.Length;
                        int dr = 20 - n;
                        // A shorter integer is right-aligned with zero padding. For example, 19
                        // bytes are copied to offset 1.
                        Array.Copy(rb, 0, ss, dr, n);

                    }
                }
            }

            // Same placement rules as for r, applied to s in the second half.
            if (!(sb.Length > 21))
            {
                if (!(sb.Length == 21 && sb[0] != 0))
                {
                    if (sb.Length == 21)
                    {
                        Array.Copy(sb, 1, ss, 20, 20);
                    }
                    else if (sb.Length == 20)
                    {
                        Array.Copy(sb, 0, ss, 20, 20);
                    }
                    else
                    {
                        int n = sb.Length;
                        int ds = 40 - n;
                        // For example, an 18-byte s starts at offset 22 and ends at byte 39.
                        Array.Copy(sb, 0, ss, ds, n);
                    }
                }
            }

            return ss;
        }



    }
}
