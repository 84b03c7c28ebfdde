/*
 * Fetches a URL with a caller-supplied WebClient as a file, bytes or text, always setting a
 * no-cache, no-store policy first. WebException and NotSupportedException become false or null;
 * other exceptions reach the caller.
 */
using System;
using System.Net;
using System.Net.Cache;
using System.Text;

///
/// Interacts with a web URL through a web client using the GET HTTP verb
/// 
class WebDownloader
{
    static public Boolean TryDownloadFile(WebClient client, String url, String localFilename)
    {
        Boolean returnVal = false;
        try
        {
            RequestCachePolicy policy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore);
            // The policy, and in DownloadTextWithEncoding also the encoding, stay set on the
            // caller's client after the call.
            client.CachePolicy = policy;
            client.DownloadFile(url, localFilename);
            returnVal = true;
        }
        catch (WebException)
        {
            returnVal = false;
        }
        catch (NotSupportedException)
        {
            returnVal = false;
        }
        return returnVal;
    }

    /// <summary>
    /// Returns null instead of throwing on a failed request, so callers must test for null before
    /// using the bytes.
    /// </summary>
    static public byte[] DownloadBytesNoCache(WebClient client, String url)
    {
        byte[] data = null;
        try
        {
            RequestCachePolicy policy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore);
            client.CachePolicy = policy;
            data = client.DownloadData(url);
        }
        catch (WebException)
        {
            data = null;
        }
        catch (NotSupportedException)
        {
            data = null;
        }
        return data;
    }

    static public String DownloadText(WebClient client, String url)
    {
        // Uses UTF-16 (Encoding.Unicode) as the client's text encoding.
        return DownloadTextWithEncoding(client, url, Encoding.Unicode);
    }

    static public String DownloadTextWithEncoding(WebClient client, String url, Encoding encoding)
    {
        String data = null;
        try
        {
            RequestCachePolicy policy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore);
            client.CachePolicy = policy;
            client.Encoding = encoding;
            data = client.DownloadString(url);
        }
        catch (WebException)
        {
            data = null;
        }
        catch (NotSupportedException)
        {
            data = null;
        }
        return data;
    }
}
