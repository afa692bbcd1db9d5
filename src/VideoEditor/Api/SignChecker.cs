/*
 * Verifies one stored DSA signature through the given deformatter, either against 20 bytes built
 * from a 16-bit fill value or against a string's code page 1251 bytes.
 */
using System.Security.Cryptography;
using System.Text;

namespace VideoEditor.Api
{
    internal class SignChecker
    {
        private readonly DSASignatureDeformatter _deformatter;
        private readonly short _fillValue;
        private readonly byte[] _signature;

        public SignChecker(DSASignatureDeformatter deformatter, short fillValue, byte[] signature)
        {
            _deformatter = deformatter;
            _fillValue = fillValue;
            _signature = signature;
        }

        public bool Check()
        {
            var hash = new byte[20];
            // Writes the fill value low byte first ten times, so 0x1234 gives 34 12 repeated
            // across all 20 bytes.
            for (int i = 0; i < 10; i++)
            {
                hash[i*2] = (byte) ((_fillValue)&0xFF);
                hash[i*2 + 1] = (byte) ((_fillValue >> 8)&0xFF);
            }
            return _deformatter.VerifySignature(hash, _signature);
        }

        public bool CheckAnyData(string magic)
        {
            var cp1251 = Encoding.GetEncoding(1251);
            byte[] bMagic = cp1251.GetBytes(magic);
            return _deformatter.VerifySignature(bMagic, _signature);
        }
    }
}
