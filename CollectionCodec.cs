using System;
using System.Collections.Generic;

/// <summary>
/// Turns a collection into one byte buffer and back, for ProtectedFileStore.
/// </summary>
internal interface CollectionCodec<T0>
{
    bool TryEncodeToBytes(ICollection<T0> z, out byte[] buffer, out int bytes);

    bool TryDecodeBytes(ICollection<T0> z, byte[] buffer, int bytes);
}
