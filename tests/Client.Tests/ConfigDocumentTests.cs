/*
 * Tests the settings document against a default XML file written into a new temp folder, with the
 * working copy in a work subfolder. They check that the working file is made from the default,
 * then read, changed, saved and rebuilt when it no longer parses. They also check that the
 * migrating document carries ids over and inserts its expected id, and that the refreshing
 * document rebuilds from the default. The error paths are covered as well.
 */
using System;
using System.IO;
using Xunit;
using R = SecureKBClient.Properties.Resources;

public class ConfigDocumentTests
{
    /// <summary>
    /// Count is 42 here but 7 in the file WriteWorkingFile writes, so a value read back shows which
    /// copy the document used.
    /// </summary>
    private const string DefaultXml = "<Settings><SessionId>s1</SessionId><AdminId>a1</AdminId><HardwareId>h1</HardwareId><Count>42</Count></Settings>";
    private readonly string dir = TestSupport.NewTempFolder();

    private string WorkingFile
    {
        get { return dir + "/work/work.xml"; }
    }

    public ConfigDocumentTests()
    {
        File.WriteAllText(dir + "/default.xml", DefaultXml);
    }

    private ConfigDocument Plain()
    {
        return new ConfigDocument("default.xml", "work.xml", dir, dir + "/work", "Settings", false);
    }

    private void WriteWorkingFile(string defaultId)
    {
        Directory.CreateDirectory(dir + "/work");
        File.WriteAllText(WorkingFile, "<Settings><SessionId>S</SessionId><AdminId>A</AdminId><HardwareId>H</HardwareId><Count>7</Count><"
            + R.DefaultIdNode + ">" + defaultId + "</" + R.DefaultIdNode + "></Settings>");
    }

    /// <summary>
    /// XPath step to the element right after the named node, used to check where an inserted node
    /// landed.
    /// </summary>
    private static string NodeAfter(ConfigDocument doc, string node)
    {
        return doc.SelectNode(node + "/following-sibling::*[1]").Current.Name;
    }

    [Fact]
    public void WorkingCopyIsMadeReadChangedSavedAndRebuilt()
    {
        ConfigDocument doc = Plain();
        Assert.Equal("s1", doc.GetString("SessionId"));
        Assert.True(File.Exists(WorkingFile));
        Assert.Equal(42, doc.GetInt("Count"));
        doc.SetNodeValue("SessionId", "s2");
        Assert.True(doc.Save());

        ConfigDocument fresh = Plain();
        Assert.Equal("s2", fresh.GetString("SessionId"));
        // Inserting after AdminId is expected to place the default id node right behind it with
        // the given value.
        Assert.True(fresh.InsertNewNode("AdminId", "d1"));
        Assert.Equal(R.DefaultIdNode, NodeAfter(fresh, "AdminId"));
        Assert.Equal("d1", fresh.GetString(R.DefaultIdNode));

        // A working file that no longer parses is expected to be replaced from the default, so
        // SessionId reads s1 again.
        File.WriteAllText(WorkingFile, "not xml");
        Assert.Equal("s1", Plain().GetString("SessionId"));
    }

    [Fact]
    public void MigratingDocumentKeepsIdsAndInsertsTheExpectedId()
    {
        WriteWorkingFile("old");
        ConfigDocument doc = new MigratingConfigDocument("default.xml", "work.xml", dir, dir + "/work", "Settings", false, "new");
        Assert.Equal("S", doc.GetString("SessionId"));
        Assert.Equal("A", doc.GetString("AdminId"));
        Assert.Equal("H", doc.GetString("HardwareId"));
        // Count reads 42, not 7, so only the ids come from the old working file and the rest comes
        // from the default.
        Assert.Equal("42", doc.GetString("Count"));
        Assert.Equal(R.DefaultIdNode, NodeAfter(doc, "HardwareId"));
        Assert.Equal("new", Plain().GetString(R.DefaultIdNode));

        // With the stored id already equal to the expected one, the working file is kept, so Count
        // stays 7.
        WriteWorkingFile("new");
        Assert.Equal("7", new MigratingConfigDocument("default.xml", "work.xml", dir, dir + "/work", "Settings", false, "new").GetString("Count"));
    }

    [Fact]
    public void RefreshingDocumentRebuildsWithoutCarryingValues()
    {
        WriteWorkingFile("old");
        ConfigDocument doc = new RefreshingConfigDocument("default.xml", "work.xml", dir, dir + "/work", "Settings", false, "new");
        Assert.Equal("s1", doc.GetString("SessionId"));
        Assert.Equal(R.DefaultIdNode, NodeAfter(doc, R.InsertionAnchorNode));
        Assert.Equal("new", Plain().GetString(R.DefaultIdNode));
    }

    [Fact]
    public void ErrorPaths()
    {
        ConfigDocument doc = Plain();
        // Save is expected to report false on a document where nothing was changed.
        Assert.False(doc.Save());
        Assert.Throws<FormatException>(() => doc.GetInt("SessionId"));
        Assert.Throws<AppException>(() => doc.SetNodeValue("Missing", "x"));
        Assert.Throws<AppException>(() => doc.GetString("Missing"));
        Assert.False(doc.InsertNewNode("Missing", "x"));

        // Neither the default nor the working file exists here, so each read must throw
        // AppException.
        ConfigDocument nothing = new ConfigDocument("missing.xml", "work.xml", dir, dir + "/none", "Settings", false);
        Assert.Throws<AppException>(() => nothing.GetString("SessionId"));
        Assert.Throws<AppException>(() => nothing.GetInt("Count"));
    }
}
