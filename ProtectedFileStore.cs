/*
 * Saves and loads byte buffers and whole collections as files encrypted with the Windows data
 * protection API for the current user. Files go either to the user's isolated storage for the
 * assembly or to the ordinary file system. Collection methods turn the collection into bytes
 * through a CollectionCodec. The file methods then create any missing directory, open the file and
 * hand the stream to WriteProtected. Loads run the other way through ReadProtected and the codec's
 * decode. Save methods catch every exception and return false, while load methods catch only
 * listed types and rethrow FileNotFoundException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Security.Cryptography;

internal class ProtectedFileStore<T> : StoreBase<T>
{
    /// <summary>
    /// Passed as the optional entropy to both Protect and Unprotect, so a file can be read back
    /// only with the same bytes in this field.
    /// </summary>
    private byte[] entropy = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00,
                                          0x00, 0x00, 0x00, 0x00, 0x00,
                                          0x00, 0x00, 0x00, 0x00, 0x00,
                                          0x00, 0x00, 0x00, 0x00, 0x00,
                                          0x00, 0x00, 0x00, 0x00, 0x00,
                                          0x00, 0x00, 0x00, 0x00, 0x00,
                                          0x00, 0x00 };

    public ProtectedFileStore()
    {
    }

    ///////////////////////////////////////////////////////////////////////
    //TrySaveIsolated
    ///////////////////////////////////////////////////////////////////////
    public bool TrySaveIsolated(byte[] buffer, int bytes, string file)
    {
        // Checked before opening the store, so a matching name returns false without any storage
        // access.
        if (file == StringDecoder.Decode(""))
            return false;

        bool bResult = false;

        try
        {
            // The store is scoped to the current user and the calling assembly, so the file path
            // is relative to that store, not to the disk.
            using (IsolatedStorageFile store =
                     IsolatedStorageFile.GetUserStoreForAssembly())
            {
                string directory = Path.GetDirectoryName(file);

                // If the directory cannot be made, nothing is opened and the result stays false.
                if (EnsureIsolatedDirectory(store, directory))
                {
                    // FileMode.Create truncates an existing file, so a failure inside
                    // WriteProtected leaves a zero-length file behind.
                    using (IsolatedStorageFileStream fs =
                               new IsolatedStorageFileStream(file,
                                   FileMode.Create, store))
                    {
                        // A negative count means the whole buffer. For example, bytes = -1 with a
                        // 40-byte buffer writes all 40.
                        if (bytes < 0)
                        {
                            bytes = buffer.Length;
                        }

                        bResult = WriteProtected(fs, buffer, bytes);
                    }
                }
            }
        }
        catch (Exception)
        {
            // Every exception is caught here, including a null buffer, and reported as false.
            bResult = false;
        }

        return bResult;
    }

    ///////////////////////////////////////////////////////////////////////
    //TrySaveFile
    ///////////////////////////////////////////////////////////////////////
    public bool TrySaveFile(byte[] buffer, int bytes, string file,
        bool isIsolatedStore)
    {
        // The isolated path is dispatched first, so its own name check covers that case.
        if (isIsolatedStore)
        {
            return TrySaveIsolated(buffer, bytes, file);
        }

        if (file == StringDecoder.Decode(""))
            return false;

        bool bResult = false;

        try
        {
            string directory = Path.GetDirectoryName(file);

            // A null directory, which GetDirectoryName returns for a root path, is skipped by
            // EnsureDirectory and counts as success.
            if (EnsureDirectory(directory))
            {
                using (FileStream fs =
                           new FileStream(file, FileMode.Create))
                {
                    if (bytes < 0)
                    {
                        bytes = buffer.Length;
                    }

                    bResult = WriteProtected(fs, buffer, bytes);
                }
            }
        }
        catch (Exception)
        {
            bResult = false;
        }

        return bResult;
    }

    ///////////////////////////////////////////////////////////////////////
    //TrySaveCollectionIsolated
    ///////////////////////////////////////////////////////////////////////
    public bool TrySaveCollectionIsolated(ICollection<T> collection, CollectionCodec<T> codec, string file)
    {
        if (file == StringDecoder.Decode(""))
            return false;

        bool bResult = false;

        try
        {
            byte[] buffer;
            int bytes;

            // A codec failure leaves the result false and never opens the file, so an existing
            // file keeps its old contents.
            if (codec.TryEncodeToBytes(collection, out buffer, out bytes))
            {
                bResult = TrySaveIsolated(buffer, bytes, file);
            }
        }
        catch (Exception)
        {
            bResult = false;
        }

        return bResult;
    }

    ///////////////////////////////////////////////////////////////////////
    //TrySaveCollection
    ///////////////////////////////////////////////////////////////////////
    public bool TrySaveCollection(ICollection<T> collection, CollectionCodec<T> codec, string file,
                     bool isIsolatedStore)
    {
        if (isIsolatedStore)
        {
            return TrySaveCollectionIsolated(collection, codec, file);
        }

        if (file == StringDecoder.Decode(""))
            return false;

        bool bResult = false;

        try
        {
            byte[] buffer;
            int bytes;

            if (codec.TryEncodeToBytes(collection, out buffer, out bytes))
            {
                // isIsolatedStore is always false at this point, so this call writes to the
                // ordinary file system.
                bResult = TrySaveFile(buffer, bytes, file, isIsolatedStore);
            }
        }
        catch (Exception)
        {
            bResult = false;
        }

        return bResult;
    }

    ///////////////////////////////////////////////////////////////////////
    //TryLoadIsolated
    ///////////////////////////////////////////////////////////////////////
    public bool TryLoadIsolated(ICollection<T> collection, CollectionCodec<T> codec,
                     string file)
    {
        if (file == StringDecoder.Decode(""))
            return false;

        bool bResult = false;

        try
        {
            using (
                IsolatedStorageFile store =
                    IsolatedStorageFile.GetUserStoreForAssembly())
            {

                // FileMode.Open requires the file to exist already in the store.
                using (
                    IsolatedStorageFileStream fs =
                        new IsolatedStorageFileStream(file,
                            FileMode.Open,
                            store))
                {
                    // Stays null until ReadProtected fills it with the decrypted bytes, whose full
                    // length is handed to the codec.
                    byte[] buffer = null;

                    if (ReadProtected(fs, ref buffer))
                    {
                        // When ReadProtected fails, the codec is not called and the collection is
                        // left as it was.
                        bResult = codec.TryDecodeBytes(collection, buffer, buffer.Length);
                    }
                }
            }
        }
        catch (ArgumentException)
        {
            bResult = false;
        }
        catch (FileNotFoundException ex)
        {
            // A missing file is rethrown rather than reported as false, so callers must handle it
            // themselves.
            throw ex;
        }
        catch (IsolatedStorageException)
        {
            bResult = false;
        }
        catch (System.Security.SecurityException)
        {
            bResult = false;
        }

        return bResult;
    }

    ///////////////////////////////////////////////////////////////////////
    //TryLoadCollection
    ///////////////////////////////////////////////////////////////////////
    public bool TryLoadCollection(ICollection<T> collection, CollectionCodec<T> codec, string file,
                     bool isIsolatedStore)
    {
        if (isIsolatedStore)
        {
            return TryLoadIsolated(collection, codec, file);
        }

        // Only the non-isolated path reaches this check.
        if (file == StringDecoder.Decode(""))
            return false;

        bool bResult = false;

        try
        {
            using (
                FileStream fs =
                    new FileStream(file,
                        FileMode.Open))
            {
                byte[] buffer = null;

                if (ReadProtected(fs, ref buffer))
                {
                    bResult = codec.TryDecodeBytes(collection, buffer, buffer.Length);
                }
            }
        }
        catch (ArgumentException)
        {
            bResult = false;
        }
        catch (FileNotFoundException ex)
        {
            // FileNotFoundException must be caught before IOException, from which it derives. Like
            // the isolated load, it is rethrown.
            throw ex;
        }
        catch (IOException)
        {
            // Also covers DirectoryNotFoundException and a file held open by another process.
            bResult = false;
        }
        catch (NotSupportedException)
        {
            bResult = false;
        }
        catch (System.Security.SecurityException)
        {
            bResult = false;
        }

        return bResult;
    }

    ///////////////////////////////////////////////////////////////////////
    //writes an encrypted buffer to stream
    //WriteProtected
    ///////////////////////////////////////////////////////////////////////
    private bool WriteProtected(Stream stream, byte[] buffer, int bytes)
    {
        bool bResult = false;

        try
        {
            // A count larger than the buffer writes nothing and returns false.
            if (bytes <= buffer.Length)
            {
                // Only the first bytes entries are encrypted. For example, bytes = 10 with a
                // 16-byte buffer protects 10 bytes.
                byte[] b = CopyBytes(buffer, bytes);

                if (b != null)
                {
                    // With CurrentUser scope, only a process running as the same Windows user can
                    // decrypt the result.
                    byte[] eb = ProtectedData.Protect(b, entropy,
                                    DataProtectionScope.CurrentUser);
                    // A stream that cannot be written returns false after the encryption has
                    // already been done.
                    if (stream.CanWrite && eb != null)
                    {
                        // The ciphertext length differs from bytes, so a reader must take the
                        // whole file, as ReadProtected does.
                        stream.Write(eb, 0, eb.Length);
                        bResult = true;
                    }
                }
            }
        }
        catch (ArgumentException)
        {
            bResult = false;
        }
        catch (CryptographicException)
        {
            bResult = false;
        }
        catch (PlatformNotSupportedException)
        {
            bResult = false;
        }
        catch (IOException)
        {
            bResult = false;
        }
        catch (NotSupportedException)
        {
            bResult = false;
        }
        catch (ObjectDisposedException)
        {
            bResult = false;
        }

        return bResult;
    }

    ///////////////////////////////////////////////////////////////////////
    //reads an encrypted buffer from stream
    //ReadProtected
    ///////////////////////////////////////////////////////////////////////
    private bool ReadProtected(Stream stream, ref byte[] buffer)
    {
        bool bResult = false;

        try
        {
            // An empty file returns false without calling Unprotect, so a zero-length file left by
            // a failed write loads as a failure.
            if (stream.Length > 0)
            {
                byte[] eb = new byte[stream.Length];
                int ibr = stream.Read(eb, 0, checked((int)(stream.Length)));

                // One Read may return fewer bytes than requested. A short read is treated as
                // failure rather than retried.
                if (ibr == stream.Length)
                {
                    // Unprotect throws CryptographicException for data from another user or with
                    // different entropy, which becomes false below.
                    buffer = ProtectedData.Unprotect(eb, entropy,
                                 DataProtectionScope.CurrentUser);
                    bResult = true;
                }
            }
        }
        catch (ArgumentException)
        {
            bResult = false;
        }
        catch (IOException)
        {
            bResult = false;
        }
        catch (CryptographicException)
        {
            bResult = false;
        }
        catch (PlatformNotSupportedException)
        {
            bResult = false;
        }
        catch (NotSupportedException)
        {
            bResult = false;
        }
        catch (ObjectDisposedException)
        {
            bResult = false;
        }

        return bResult;
    }

    ///////////////////////////////////////////////////////////////////////
    //CopyBytes
    ///////////////////////////////////////////////////////////////////////
    private byte[] CopyBytes(byte[] buffer, int bytes)
    {
        byte[] b = null;

        // Returns null when bytes exceeds the buffer. Callers have already replaced a negative
        // count with the buffer length.
        if (bytes <= buffer.Length)
        {
            b = new byte[bytes];
            for (int ib = 0; ib < bytes; ib++)
            {
                b[ib] = buffer[ib];
            }
        }

        return b;
    }

    ///////////////////////////////////////////////////////////////////////
    //EnsureIsolatedDirectory
    ///////////////////////////////////////////////////////////////////////
    private bool EnsureIsolatedDirectory(IsolatedStorageFile store, string dir)
    {
        bool bResult = false;

        try
        {
            if (dir != null && dir != StringDecoder.Decode(""))
            {
                // GetDirectoryNames with a plain name returns only matching directories, so an
                // empty array means the directory is not there yet.
                string[] dirs = store.GetDirectoryNames(dir);

                // Check if directory exists in store
                if (dirs.Length == 0)
                {
                    store.CreateDirectory(dir);
                }
            }

            // A null directory, or one equal to the Decode("") value, counts as success with
            // nothing created.
            bResult = true;
        }
        catch (Exception)
        {
            bResult = false;
        }

        return bResult;
    }

    ///////////////////////////////////////////////////////////////////////
    //EnsureDirectory
    ///////////////////////////////////////////////////////////////////////
    private bool EnsureDirectory(string dir)
    {
        bool bResult = false;

        try
        {
            if (dir != null && dir != StringDecoder.Decode(""))
            {
                // Directory.CreateDirectory also creates missing parent directories.
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
            }

            bResult = true;
        }
        catch (Exception)
        {
            // Any failure, such as denied access or an invalid path, makes the caller skip opening
            // the file.
            bResult = false;
        }

        return bResult;
    }
}
