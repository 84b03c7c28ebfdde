/*
 * Converts a list of strings to and from one text in which every item is followed by a separator,
 * and converts that text to and from UTF-16 little-endian bytes. Encoding joins the items and then
 * takes the bytes. Decoding turns the bytes back into characters, splits them on the separator and
 * refills the collection with the non-empty pieces. The methods without the Try prefix only
 * forward to their Try counterparts. Each Try method catches every exception and returns false.
 */
using System;
using System.Collections.Generic;
using System.Text;

internal class TextListCodec : CollectionCodec<string>
{
    public TextListCodec()
    {
    }

    public string Separator()
    {
        // Gives the decoded separator, but the methods below decode the same literal themselves
        // rather than calling this.
        return StringDecoder.Decode("ᓥ");
    }

    ///////////////////////////////////////////////////////////////////////
    //TryEncodeToBytes
    ///////////////////////////////////////////////////////////////////////
    public bool TryEncodeToBytes(ICollection<string> collection, out byte[] buffer, out int bytes)
    {
        bool bResult = false;
        // Out parameters must be assigned on every path, so a failure returns a one-byte buffer
        // with bytes = 0.
        buffer = new byte[1];
        bytes = 0;

        try
        {
            string sDelimitedStr;
            if (TryJoinItems(collection, out sDelimitedStr))
            {
                buffer = Encoding.Unicode.GetBytes(sDelimitedStr);
                // Equals buffer.Length, at two bytes per UTF-16 code unit. For example, a
                // five-character text gives 10 bytes.
                bytes = Encoding.Unicode.GetByteCount(sDelimitedStr);

                bResult = true;
            }
        }
        catch (Exception)
        {
        }

        return bResult;
    }

    ///////////////////////////////////////////////////////////////////////
    //TryJoinItems
    ///////////////////////////////////////////////////////////////////////
    public bool TryJoinItems(ICollection<string> collection, out string sDelimitedStr)
    {
        bool bResult = false;
        // Left at the Decode("") value whenever joining fails.
        sDelimitedStr = StringDecoder.Decode("");

        try
        {
            StringBuilder sb = new StringBuilder();

            // A null collection or null item throws inside the try, so the result is false.
            foreach (string s in collection)
            {
                // An item containing the separator would come back as two items on decode, so the
                // whole join is refused.
                if (s.Contains(StringDecoder.Decode("ᓥ")))
                {
                    return false;
                }

                sb.Append(s);
                // The separator follows every item, including the last. An empty collection gives
                // an empty text.
                sb.Append(StringDecoder.Decode("ᓥ"));
            }

            sDelimitedStr = sb.ToString();
            bResult = true;
        }
        catch (Exception)
        {
        }

        return bResult;
    }

    ///////////////////////////////////////////////////////////////////////
    //TryDecodeBytes
    ///////////////////////////////////////////////////////////////////////
    public bool TryDecodeBytes(ICollection<string> collection, byte[] buffer, int bytes)
    {
        bool bResult = false;

        try
        {
            // Zero bytes clears the collection and succeeds, giving an empty list.
            if (bytes == 0)
            {
                //empty buffer
                collection.Clear();
                bResult = true;
            }
            else if (bytes > 0 && bytes <= buffer.Length)
            {
                Decoder d = Encoding.Unicode.GetDecoder();
                int iCharCount = d.GetCharCount(buffer, 0, bytes);
                char[] chars = new Char[iCharCount];
                d.GetChars(buffer, 0, bytes, chars, 0, true);
                string sDelimitedStr = new String(chars);

                bResult = TrySplitText(collection, sDelimitedStr);
            }
        }
        catch (Exception)
        {
        }

        return bResult;
    }

    ///////////////////////////////////////////////////////////////////////
    //TrySplitText
    ///////////////////////////////////////////////////////////////////////
    public bool TrySplitText(ICollection<string> collection, string sDelimitedStr)
    {
        bool bResult = false;

        try
        {
            // Every character of the decoded separator acts as a delimiter. The trailing
            // separator, and any two in a row, produce empty pieces that the loop drops.
            string[] items = sDelimitedStr.Split(StringDecoder.Decode("ᓥ").ToCharArray());
            // Cleared only after Split has run, so a null text throws first and leaves the
            // collection unchanged.
            collection.Clear();

            foreach (string s in items)
            {
                // Empty items that TryJoinItems wrote are therefore not restored on decode.
                if (s != null && s != StringDecoder.Decode("") && s.Length > 0)
                {
                    collection.Add(s);
                }
            }

            bResult = true;
        }
        catch (Exception)
        {
        }

        return bResult;
    }

    ///////////////////////////////////////////////////////////////////////
    //EncodeToBytes
    ///////////////////////////////////////////////////////////////////////
    public bool EncodeToBytes(ICollection<string> collection, out byte[] buffer, out int bytes)
    {
        return TryEncodeToBytes(collection, out buffer, out bytes);
    }

    ///////////////////////////////////////////////////////////////////////
    //JoinItems
    ///////////////////////////////////////////////////////////////////////
    public bool JoinItems(ICollection<string> collection, out string sDelimitedStr)
    {
        return TryJoinItems(collection, out sDelimitedStr);
    }

    ///////////////////////////////////////////////////////////////////////
    //DecodeBytes
    ///////////////////////////////////////////////////////////////////////
    public bool DecodeBytes(ICollection<string> collection, byte[] buffer, int bytes)
    {
        return TryDecodeBytes(collection, buffer, bytes);
    }

    ///////////////////////////////////////////////////////////////////////
    //SplitText
    ///////////////////////////////////////////////////////////////////////
    public bool SplitText(ICollection<string> collection, string sDelimitedStr)
    {
        return TrySplitText(collection, sDelimitedStr);
    }
}
