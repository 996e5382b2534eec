/*
 * Packs the tab-separated tables under src/Data into the binary stream that the game's table
 * readers take, feeds them to singleton managers, and checks lookups by code, ID, index, name and
 * key, including misses. Pack is also called from DanceTests, so its byte layout has to match what
 * the readers parse. Each test replaces a singleton manager's stream, which is state shared across
 * tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Xunit;

// Tables read from the files shipped in src/Data through the game's own readers.
public class DataTests
{
    static string DataFile(string name)
    {
        return Path.Combine(TestRepo.Root, "src", "Data", name);
    }

    // A .tsv table (header "name:type", tab-separated rows) in the BytesReader stream form:
    // int32 rows, int32 columns, one type byte a column, then the rows.
    internal static byte[] Pack(string name)
    {
        // A type name's index here is the type byte written for its column: string is 0 and float
        // is 7.
        string[] types = { "string", "int8", "uint8", "int16", "uint16", "int32", "uint32", "float" };
        // CRLF is normalized so that cells carry no trailing carriage return.
        List<string> lines = new List<string>(File.ReadAllText(DataFile(name), Encoding.UTF8).Replace("\r\n", "\n").Split('\n'));
        // Dropping empty lines removes the blank line that a trailing newline leaves, so it is not
        // counted as a row.
        lines.RemoveAll(l => l.Length == 0);
        string[] header = lines[0].Split('\t');
        MemoryStream ms = new MemoryStream();
        BinaryWriter w = new BinaryWriter(ms);
        // The row count leaves out the header line.
        w.Write(lines.Count - 1);
        w.Write(header.Length);
        byte[] codes = new byte[header.Length];
        for (int i = 0; i < header.Length; i++)
            w.Write(codes[i] = (byte)Array.IndexOf(types, header[i].Split(':')[1]));
        for (int r = 1; r < lines.Count; r++)
        {
            string[] cells = lines[r].Split('\t');
            for (int i = 0; i < header.Length; i++)
            {
                // Missing trailing cells become empty; a string column then gets length 0, but a
                // numeric column's Parse throws.
                string c = i < cells.Length ? cells[i] : string.Empty;
                switch (codes[i])
                {
                    // A string is written as its int32 UTF-8 byte length followed by the bytes,
                    // with no terminator.
                    case 0: byte[] b = Encoding.UTF8.GetBytes(c); w.Write(b.Length); w.Write(b); break;
                    case 1: w.Write(sbyte.Parse(c)); break;
                    case 2: w.Write(byte.Parse(c)); break;
                    case 3: w.Write(short.Parse(c)); break;
                    case 4: w.Write(ushort.Parse(c)); break;
                    case 5: w.Write(int.Parse(c)); break;
                    case 6: w.Write(uint.Parse(c)); break;
                    // The invariant culture makes "1.5" parse the same way whatever the machine's
                    // locale.
                    case 7: w.Write(float.Parse(c, System.Globalization.CultureInfo.InvariantCulture)); break;
                }
            }
        }
        return ms.ToArray();
    }

    [Fact]
    public void ItemIsFoundByCodeWithItsShopProducts()
    {
        // Both tables are loaded before the lookup because the item's product IDs are checked
        // along with the shop entries.
        Singleton<ItemInformationManager>.instance.streamReader = Pack("Item.tsv");
        Singleton<ShopInformationManager>.instance.streamReader = Pack("Shop.tsv");
        ItemInformationManager.ItemInformation item = Singleton<ItemInformationManager>.instance[110001];
        Assert.Equal("Star Coat", item.itemName);
        Assert.Equal((byte)3, item.quality);
        Assert.Equal(2, item.starArray(3));
        Assert.Equal("eft_star2", ItemInformationManager.instance.Eft(110001, 3));
        Assert.Equal(new List<int> { 1, 2 }, item.productIDs);
        Assert.Equal(1, item.defaultProductID);
        Assert.Equal(new[] { 7 }, Singleton<ShopInformationManager>.instance[4].deductionTypeID);
        // A code that is not in the table returns null.
        Assert.Null(Singleton<ItemInformationManager>.instance[424242]);
    }

    [Fact]
    public void SongIsFoundByIdAndByIndex()
    {
        MusicInfoManager songs = Singleton<MusicInfoManager>.instance;
        songs.streamReader = Pack("Music.tsv");
        Assert.Equal("Starlight Party", songs.GetSongTitleByID(103));
        Assert.Equal((byte)128, songs.GetSongBPMByID(103));
        Assert.Equal(2, songs.GetSongIndexByID(103));
        Assert.Equal(103, songs.GetSongNameByIndex(2));
        Assert.Equal(103, songs.GetSongIdByName("Starlight Party"));
        Assert.Equal(-1, songs.GetSongIdByName("no such song"));
        // FindAll keeps table order, so the first three IDs with difficulty below 3 are compared.
        Assert.Equal(new List<int> { 101, 102, 105 }, songs.FindAll(id => songs.GetSongDiffByID(id) < 3).GetRange(0, 3));
    }

    [Fact]
    public void TextIsFoundByKey()
    {
        UserMgr.getInstance.DSLanguageStream = Pack("Language.tsv");
        Assert.Equal("Wrong password.", UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_177]);
        // A key with no row comes back as the key itself.
        Assert.Equal("NO_SUCH_KEY", UserMgr.getInstance.languageReader["NO_SUCH_KEY"]);
    }

    [Fact]
    public void CharmTitleIsFoundByLevel()
    {
        // The charm table is passed as raw text, not in packed form.
        Singleton<TitleInfoManager>.instance.streamReader = File.ReadAllText(DataFile("Charm.txt"));
        Assert.Equal("title_charm2", Singleton<TitleInfoManager>.instance.GetCurCharmLvWordData(2));
        Assert.Equal("Empty", Singleton<TitleInfoManager>.instance.GetCurCharmLvWordData(99));
    }

    [Fact]
    public void ComboScoreIsTheHighestStepReached()
    {
        Singleton<ComboScoreManager>.instance.streamReader = Pack("ComboScore.tsv");
        // Combo 9 is below the first step and scores 0; combo 99 takes the highest step, 20.
        Assert.Equal(0f, Singleton<ComboScoreManager>.instance.GetScore(9));
        Assert.Equal(20f, Singleton<ComboScoreManager>.instance.GetScore(99));
    }
}
