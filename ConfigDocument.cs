/*
 * Wraps one XML working document that is loaded lazily, read and edited through XPath, and written
 * back on request. The first Navigator access calls the virtual LoadDocument, which builds the
 * working path, lets EnsureWorkingDocument prepare the file and loads it. Subclasses override
 * LoadDocument to check or rewrite content after that load. SelectNode is the common lookup for
 * GetString, GetInt and InsertAfter, and every path is taken below the root node. Edits change
 * only the in-memory document until Save runs.
 */
using System;

using System.IO;
using System.Xml;
using System.Xml.XPath;

///
/// Manages interactions with an xml document
/// 
partial class ConfigDocument
{
    private string pathSeparator;
    private string defaultDocBaseDir;
    private string defaultDocFilename;
    private string workingDocBaseDir;
    private string workingDocFilename;
    /// <summary>
    /// Set by LoadDocument on each load; Save writes here, so it saves to the path of the latest
    /// load.
    /// </summary>
    private string workingDocPath;
    private string rootNode;
    private Boolean workingDocNeedsUserPermissions;

    private XmlDocument document;
    private XPathNavigator navigator;

    public ConfigDocument(string defaultDocFilename, string workingDocFilename, string defaultDocBaseDir, string workingDocBaseDir, string rootNode, Boolean workingDocNeedsUserPermissions)
    {
        this.pathSeparator = SecureKBClient.Properties.Resources.PathSeparator;
        this.defaultDocFilename = defaultDocFilename;
        this.workingDocFilename = workingDocFilename;
        this.defaultDocBaseDir = defaultDocBaseDir;
        this.workingDocBaseDir = workingDocBaseDir;
        this.rootNode = rootNode;
        this.workingDocNeedsUserPermissions = workingDocNeedsUserPermissions;
    }

    public XPathNavigator Navigator
    {
        get
        {
            // A failed load leaves the navigator null, so every later access tries to load again
            // and may still return null.
            if (this.navigator == null)
            {
                this.LoadDocument(false);
            }
            return this.navigator;
        }
    }

    /// <summary>
    /// The xpath is prefixed with the root node, so callers pass paths below it. Returns null if
    /// nothing is loaded, Select throws or no node matches. Otherwise the iterator has already been
    /// advanced once, onto the first match.
    /// </summary>
    public XPathNodeIterator SelectNode(string xpath)
    {
        XPathNodeIterator nav = null;
        try
        {
            XPathNavigator selectNav = this.Navigator;
            if (selectNav != null)
            {
                // The query is a decoded one-character prefix, the root node name, the same
                // character again, then xpath; MoveNext is needed because a fresh iterator sits
                // before its first match.
                nav = selectNav.Select(StringDecoder.Decode("ᒘ") + this.rootNode + StringDecoder.Decode("ᒘ") + xpath);
                if (!nav.MoveNext())
                {
                    nav = null;
                }
            }
        }
        catch (Exception)
        {
            nav = null;
        }
        return nav;
    }

    public string GetString(string xpath)
    {
        XPathNodeIterator nav = SelectNode(xpath);
        if (nav != null)
        {
            return nav.Current.Value;
        }
        else
        {
            // A missing match and a document that failed to load both end here as an AppException.
            throw new AppException(StringDecoder.Decode("ᓁᓖᓕᒼᓎᓝᓝᓒᓗᓐᓜᒗᒰᓎᓝᒷᓘᓍᓎᒿᓊᓕᓞᓎᒪᓜᒼᓝᓛᓒᓗᓐᒉᓎᓡᓌᓎᓙᓝᓒᓘᓗᒣᒉᒰᓎᓝᒷᓘᓍᓎᒉᓛᓎᓝᓞᓛᓗᓎᓍᒉᓗᓞᓕᓕᒗ"));
        }
    }

    public int GetInt(string xpath)
    {
        XPathNodeIterator nav = SelectNode(xpath);
        if (nav != null)
        {
            // Reads only the first matching node; any further matches are ignored, as in
            // GetString.
            return nav.Current.ValueAsInt;
        }
        else
        {
            throw new AppException(StringDecoder.Decode("ᓁᓖᓕᒼᓎᓝᓝᓒᓗᓐᓜᒗᒰᓎᓝᒷᓘᓍᓎᒿᓊᓕᓞᓎᒪᓜᒲᓗᓝᒉᓎᓡᓌᓎᓙᓝᓒᓘᓗᒣᒉᒰᓎᓝᒷᓘᓍᓎᒉᓛᓎᓝᓞᓛᓗᓎᓍᒉᓗᓞᓕᓕᒗ"));
        }
    }

    public void SetNodeValue(string xpath, string value)
    {
        try
        {
            XPathNavigator docNav = this.Navigator;
            // If no node matches, SelectSingleNode returns null and the next line throws; that
            // failure, like a failed load, is rethrown as AppException.
            XPathNavigator node = docNav.SelectSingleNode(StringDecoder.Decode("ᒘ") + this.rootNode + StringDecoder.Decode("ᒘ") + xpath);
            node.SetValue(value);
        }
        catch (Exception)
        {
            throw new AppException(StringDecoder.Decode("ᓁᓖᓕᒼᓎᓝᓝᓒᓗᓐᓜᒗᒼᓎᓝᒷᓘᓍᓎᒿᓊᓕᓞᓎᒉᓎᓡᓌᓎᓙᓝᓒᓘᓗᒣᒉᒷᓘᓍᓎᒉᓜᓎᓝᒉᓟᓊᓕᓞᓎᒉᓎᓛᓛᓘᓛᒗ"));
        }
    }

    public Boolean InsertNewNode(string xpath, string value)
    {
        // Builds an element fragment from decoded markup around the DefaultIdNode resource name,
        // with value as its content, then places it as the next sibling of the first node matching
        // xpath.
        string nodeXml = StringDecoder.Decode("ᒥ") + SecureKBClient.Properties.Resources.DefaultIdNode + StringDecoder.Decode("ᒧ")
            + value
            + StringDecoder.Decode("ᒥᒘ") + SecureKBClient.Properties.Resources.DefaultIdNode + StringDecoder.Decode("ᒧ");
        return this.InsertAfter(xpath, nodeXml);
    }

    public Boolean InsertAfter(string xpath, string nodeXml)
    {
        Boolean returnVal = false;
        try
        {
            XPathNodeIterator nav = this.SelectNode(xpath);
            if (nav != null)
            {
                // Returns false rather than throwing when nothing matches or the fragment cannot
                // be inserted.
                nav.Current.InsertAfter(nodeXml);
                returnVal = true;
            }
        }
        catch (Exception)
        {
            returnVal = false;
        }
        return returnVal;
    }

    public Boolean Save()
    {
        Boolean returnVal = false;
        try
        {
            if (this.document != null && this.navigator != null)
            {
                // Only XmlException is turned into false; other failures from writing the file
                // reach the caller.
                this.document.Save(this.workingDocPath);
                returnVal = true;
            }
        }
        catch (XmlException)
        {
            returnVal = false;
        }
        return returnVal;
    }

    protected virtual Boolean LoadDocument(Boolean reinit)
    {
        try
        {
            this.workingDocPath = this.workingDocBaseDir + this.pathSeparator + this.workingDocFilename; 
            // reinit is passed through to EnsureWorkingDocument. True is returned only when the
            // document loads and its navigator can edit; every other path that does not throw sets
            // the navigator to null.
            if (this.EnsureWorkingDocument(this.workingDocPath, reinit))
            {
                this.document = new XmlDocument();
                if(this.LoadXml(this.workingDocPath))
                {
                    this.navigator = this.document.CreateNavigator();
                    if(this.navigator.CanEdit)
                    {
                        return true;
                    }
                }
            }
            this.navigator = null;
        }
        catch (Exception)
        {
            // Do nothing this method fails and returns false
        }
        return false;
    }

    protected Boolean LoadXml(string fullPath)
    {
        Boolean removeUnreadableFile = false;
        Boolean returnVal = false;
        try
        {
            this.document.Load(this.workingDocPath);
            returnVal = true;
        }
        catch (XmlException)
        {
            removeUnreadableFile = true;
        }
        catch (System.ArgumentException)
        {
            removeUnreadableFile = true;
        }
        catch (IOException)
        {
            removeUnreadableFile = true;
        }
        if (!returnVal)
        {
            if (removeUnreadableFile)
            {
                // A file that fails to parse or open is rebuilt by EnsureWorkingDocument with
                // reinit true and loaded once more; an exception from that second load is not
                // caught here and ends in LoadDocument's catch, which returns false.
                if (this.EnsureWorkingDocument(this.workingDocPath, true))
                {
                    this.document.Load(this.workingDocPath);
                    returnVal = true;
                }
            }
        }
        return returnVal;
    }
}
