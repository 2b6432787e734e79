// J12: the framework helpers: XML and MCU signal parsing, DirectoryCopy, the Array2D managers'
// load and save, MiniJsonExtensions, ESpriteUtility, UnityHelper and IniConfig's vectors.
using System.IO;
using UnityEngine;
using Xunit;

public class HelperTests
{
    [Fact]
    public void XmlSignalsRoundTrip()
    {
        // With an index the tag gets it as a suffix (Coin0). Without one it is bare (KeyM), and -1
        // reads the bare tag.
        string frame = GlobalSetting.SetXMLValue("Coin", 3, 0) + GlobalSetting.SetXMLValue("KeyM", 1);
        Assert.Equal("<Coin0>3</Coin0><KeyM>1</KeyM>", frame);
        Assert.Equal(3, GlobalSetting.GetXMLValueInt(frame, "Coin", 0));
        Assert.Equal("1", GlobalSetting.GetXMLValueString(frame, "KeyM", -1));
        // Coin1 is not in the text, so the result is 0.
        Assert.Equal(0, GlobalSetting.GetXMLValueInt(frame, "Coin", 1));
    }

    [Fact]
    public void McuSignalsTakeTheTextAfterTheCommandLetter()
    {
        // The number after the letter is read up to "_" or "#". A letter that is not there gives
        // 0, not the -1 passed.
        Assert.Equal(12, GlobalSetting.GetMCUValueInt("A12_B3_#", "A", -1));
        Assert.Equal(3, GlobalSetting.GetMCUValueInt("A12_B3#", "B", -1));
        Assert.Equal(0, GlobalSetting.GetMCUValueInt("A12_B3#", "Z", -1));
    }

    [Fact]
    public void DirectoryCopyCopiesTheTreeAndRefusesToOverwrite()
    {
        string src = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()), dst = src + "-copy";
        Directory.CreateDirectory(Path.Combine(src, "Menu0"));
        File.WriteAllText(Path.Combine(src, "a.ini"), "a");
        File.WriteAllText(Path.Combine(src, "Menu0", "b.ini"), "b");
        // true copies subfolders as well. Copying again without overwrite fails on the existing
        // files, and a missing source throws DirectoryNotFoundException.
        GlobalSetting.DirectoryCopy(src, dst, true);
        Assert.Equal("b", File.ReadAllText(Path.Combine(dst, "Menu0", "b.ini")));
        Assert.Throws<IOException>(() => GlobalSetting.DirectoryCopy(src, dst, false));
        Assert.Throws<DirectoryNotFoundException>(() => GlobalSetting.DirectoryCopy(src + "-none", dst, false));
    }

    [Fact]
    public void FloatGridSavesAndLoadsAndRejectsABadCell()
    {
        using (var h = new Harness())
        {
            GlobalSetting.GetSettingPath();
            var grid = new Array2DFloat_Manager();
            grid.Init(2, 3);
            grid.SetCell(1, 2, 4.5f);
            // AddCell adds 2 to the empty cell (0,0), which gives 2.
            grid.AddCell(0, 0, 2);
            grid.ArraySave("grid.txt");
            var back = new Array2DFloat_Manager();
            back.Init(2, 3);
            Assert.True(back.ArrayLoad("grid.txt", false));
            Assert.True(back.IsEqual(grid));
            // With the last argument true, the two rows are added after the two already saved, so
            // the file has 4 lines.
            grid.ArraySave("grid.txt", 0, 0, true);
            Assert.Equal(4, File.ReadAllLines(h.SettingFolder + "grid.txt").Length);
            // The "x" cell cannot be read as a number, so the load fails; a missing file fails
            // too.
            File.WriteAllText(h.SettingFolder + "grid.txt", "1\tx\t2\n");
            Assert.False(back.ArrayLoad("grid.txt", false));
            Assert.False(back.ArrayLoad("none.txt", false));
        }
    }

    [Fact]
    public void StringGridTakesItsShapeFromTheFileAndAppends()
    {
        using (var h = new Harness())
        {
            GlobalSetting.GetSettingPath();
            File.WriteAllText(h.SettingFolder + "s.txt", "1\tone\t5\n2\ttwo\t6\n");
            var grid = new Array2DString_Manager();
            // The string grid takes its shape from the file, 2 rows of 3 cells. Loading the same
            // file again with true appends it, giving 4 rows, with "two" at (3,1).
            Assert.True(grid.ArrayLoad("s.txt"));
            Assert.Equal(2, grid.iRowCount);
            Assert.Equal(3, grid.iColumnCount);
            Assert.True(grid.ArrayLoad("s.txt", true));
            Assert.Equal(4, grid.iRowCount);
            Assert.Equal("two", grid.GetCell(3, 1));
            grid.ArraySave("t.txt");
            Assert.Equal(File.ReadAllText(h.SettingFolder + "s.txt") + File.ReadAllText(h.SettingFolder + "s.txt"),
                File.ReadAllText(h.SettingFolder + "t.txt"));
            // An empty cell makes the load into a fixed 1-by-3 grid fail.
            File.WriteAllText(h.SettingFolder + "s.txt", "1\t\t5\n");
            Assert.False(new Array2DString_Manager(1, 3).ArrayLoad("s.txt"));
        }
    }

    [Fact]
    public void TexturePackerSheetGivesSortedFrames()
    {
        string json = "{\"frames\":{" +
            "\"biao2\":{\"frame\":{\"x\":10,\"y\":0,\"w\":8,\"h\":6},\"rotated\":false,\"trimmed\":true,\"spriteSourceSize\":{\"x\":1,\"y\":2,\"w\":8,\"h\":6},\"sourceSize\":{\"w\":10,\"h\":10}}," +
            "\"biao1\":{\"frame\":{\"x\":0,\"y\":0,\"w\":10,\"h\":10},\"rotated\":false,\"trimmed\":false,\"spriteSourceSize\":{\"x\":0,\"y\":0,\"w\":10,\"h\":10},\"sourceSize\":{\"w\":10,\"h\":10}}}," +
            "\"meta\":{\"size\":{\"w\":32,\"h\":16}}}";
        var asset = new TextAsset(json) { name = "power" };
        structTexturePacker sheet = ESpriteUtility.analysisTexturePacker(asset);
        // The JSON lists biao2 before biao1, but the frames come back sorted by name.
        Assert.Equal(new[] { "biao1", "biao2" }, sheet.mFrameInfo.ConvertAll(f => f.filename).ToArray());
        Assert.Equal(10, sheet.mFrameInfo[1].mFrame.x);
        Assert.True(sheet.mFrameInfo[1].isTrimmed);
        Assert.Equal(2, sheet.mFrameInfo[1].mSpriteSourceSize.y);
        // The sheet width comes from meta.size, and the texture size read from the same asset is
        // (32,16).
        Assert.Equal(32, sheet.fWidth);
        Assert.Equal(new Vector2(32, 16), ESpriteUtility.GetTextureSize(asset));
    }

    [Fact]
    public void VectorsParseFromTextAndIniFiles()
    {
        Assert.Equal(new Vector3(1, -2, 3.5f), UnityHelper.ToVector3("(1,-2,3.5)"));
        Assert.True(UnityHelper.IsNumeric("0123"));
        // A leading minus sign makes IsNumeric false.
        Assert.False(UnityHelper.IsNumeric("-1"));
        string path = Path.GetTempFileName();
        File.WriteAllText(path, "[POS]\nA = (1,2,3.5)\nB = (4,x)\nC = (5)\n");
        // A part that is not a number reads as 0, missing parts are 0, and a missing key gives a
        // zero vector.
        Assert.Equal(new Vector2(4, 0), IniConfig.ReadVector2("POS", "B", path));
        Assert.Equal(new Vector3(5, 0, 0), IniConfig.ReadVector3("POS", "C", path));
        Assert.Equal(new Vector2(0, 0), IniConfig.ReadVector2("POS", "D", path));
        // Under a culture that writes decimals with a comma, "3.5" must still read as 3.5.
        Harness.InCulture("de-DE", () =>
        {
            Assert.Equal(new Vector3(1, -2, 3.5f), UnityHelper.ToVector3("(1,-2,3.5)"));
            Assert.Equal(new Vector3(1, 2, 3.5f), IniConfig.ReadVector3("POS", "A", path));
        });
        // The file is held open by another read handle with FileShare.Read, and reading the ini
        // must still work.
        using (File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            Assert.Equal(new Vector2(4, 0), IniConfig.ReadVector2("POS", "B", path));
    }
}
