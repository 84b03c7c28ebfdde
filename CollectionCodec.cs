using System;
using System.Collections.Generic;

/// <summary>
/// Turns a collection into one byte buffer and back, for ProtectedFileStore.
/// </summary>
internal interface CollectionCodec<T>
{
    bool TryEncodeToBytes(ICollection<T> collection, out byte[] buffer, out int bytes);

    bool TryDecodeBytes(ICollection<T> collection, byte[] buffer, int bytes);
}
