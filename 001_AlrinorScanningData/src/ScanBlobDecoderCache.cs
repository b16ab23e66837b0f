using System;
using System.Collections.Generic;
using Alrinor.Scanning.Measurement;

namespace Alrinor.Scanning.Data
{
    /// <summary>
    /// The open range slice decoders of one scan result, looked up by global line number.
    /// Disposing the cache disposes the decoders and so closes their files.
    /// </summary>
    public class ScanBlobDecoderCache : IDisposable
    {
        private readonly List<IRangeBlobSliceDecoder> _decoders = new List<IRangeBlobSliceDecoder>();

        public void Add(IRangeBlobSliceDecoder decoder)
        {
            _decoders.Add(decoder);
        }

        /// <summary>The decoder of the slice holding the line; null when no slice holds it.</summary>
        public IRangeBlobSliceDecoder FindBlobSliceDecoder(int lineNumber)
        {
            return _decoders.Find(d => d.ContainsLine(lineNumber));
        }

        public void Dispose()
        {
            foreach (var decoder in _decoders)
            {
                decoder.Dispose();
            }

            _decoders.Clear();
        }
    }
}
