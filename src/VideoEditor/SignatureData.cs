/*
 * Immutable holder for a DSA signature deformatter, a short fill value and signature bytes; the
 * constructor stores the given references without copying or checking them.
 */
using System.Security.Cryptography;

namespace VideoEditor
{
    internal sealed class SignatureData
    {
        private readonly DSASignatureDeformatter _deformatter;
        private readonly short _fillValue;
        private readonly byte[] _signature;

        public SignatureData(DSASignatureDeformatter deformatter, short fillValue, byte[] signature)
        {
            _deformatter = deformatter;
            _fillValue = fillValue;
            _signature = signature;
        }
    }
}
