/*
 * Tests the save-file plumbing: a wallet is written in binary into a new save folder and read
 * back, the save-folder state moves through change, delete and clear, the binary writer and reader
 * round-trip each supported type in order, and the sync-object self test logs a result for each of
 * its checks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BrataRen.MergeDragons;
using UnityEngine;
using Xunit;

public class BinarySaveTests : GameTest
{
    [Fact]
    public void Wallet_WrittenInBinaryToASaveFolder_ReadsBackTheSameBalances_AndSaveFoldersChangeListAndClear()
    {
        GameHost.Boot();
        // Stone is set to 30 and the energy cap raised to at least 150; these are the two values
        // checked after the read.
        Currencies.SetCurrencyAmount(CurrencyID.Stone, 30, false);
        Currencies.MakeSureCapIsAtLeast(CurrencyID.Energy, 150);
        SaveData_Wallet wallet = Currencies.GetWallet();
        // GetNewName gives a fresh folder name and Change makes it current; the folder on disk is
        // created under root next.
        GGSaveDirectory.Change(GGSaveDirectory.GetNewName());
        string folder = Path.Combine(GGSaveDirectory.root, GGSaveDirectory.current);
        GGFileHandler.CreateFolder(folder);
        // The using block closes the writer before the folder is listed and the file is read back.
        using (var writer = new GGBinaryWriter(Path.Combine(folder, GGFileUtilities.AddExtension("_wallet", "bin")))) wallet.Write(writer);

        // Single fails the test if the folder holds no .bin file or more than one.
        string saved = GGFileHandler.GetAllFiles(folder).Single(f => GGFileUtilities.HasExtension(f, "bin"));
        Assert.Equal("_wallet", GGFileUtilities.GetFilename(saved));
        var read = new SaveData_Wallet();
        using (var reader = new GGBinaryReader(saved)) read.Read(reader);
        Assert.Equal(new[] { 30, 150 }, new[] { read.m_stone, read.m_cap_energy });
        // Comparing the full JSON exports checks every wallet field, not just the two read
        // directly.
        Assert.Equal(wallet.Export().WriteToJson(), read.Export().WriteToJson());

        string first = GGSaveDirectory.current;
        // Change accepts a full path with a trailing separator, but current keeps only the folder
        // name, "save_2", and the old name becomes previous.
        GGSaveDirectory.Change(Path.Combine(GGSaveDirectory.root, "save_2") + Path.DirectorySeparatorChar);
        Assert.Equal("save_2", GGSaveDirectory.current);
        Assert.Equal(first, GGSaveDirectory.previous);
        GGSaveDirectory.DeletePrevious();
        Assert.Null(GGSaveDirectory.previous);
        GGSaveDirectory.Clear();
        Assert.Equal(string.Empty, GGSaveDirectory.current);
        // After Clear, current is an empty string, which Change turns into previous. The assertion
        // holds when previous is empty or is the root itself, because Path.Combine returns root in
        // both cases.
        GGSaveDirectory.Change("save_3");
        GGSaveDirectory.FixPersistedSaveDirectoryFullPaths();
        Assert.Equal(GGSaveDirectory.root, Path.Combine(GGSaveDirectory.root, GGSaveDirectory.previous));
    }

    [Fact]
    public void BinaryWriterAndReader_RoundTripEveryFieldType()
    {
        var bytes = new MemoryStream();
        // A GGBinaryWriter over a MemoryStream, so the bytes can be read back from memory without
        // a file.
        var writer = new GGBinaryWriter(new BinaryWriter(bytes));
        writer.Write(-7);
        writer.Write(long.MinValue);
        writer.Write(ulong.MaxValue);
        writer.Write(3.25f);
        writer.Write("ぁ dragon");
        writer.Write(true);
        writer.Write(new Vector3(1f, -2f, 3.5f));
        writer.Write(new List<string> { "a", string.Empty });
        writer.Save(false);

        // Values must be read with the same types and in the same order in which they were
        // written.
        var reader = new GGBinaryReader(bytes.ToArray());
        Assert.Equal(-7, reader.Read<int>());
        Assert.Equal(long.MinValue, reader.Read<long>());
        Assert.Equal(ulong.MaxValue, reader.Read<ulong>());
        Assert.Equal(3.25f, reader.Read<float>());
        Assert.Equal("ぁ dragon", reader.Read<string>());
        Assert.True(reader.Read<bool>());
        Assert.Equal(new[] { 1f, -2f, 3.5f }, new[] { reader.Read<Vector3>() }.SelectMany(v => new[] { v.x, v.y, v.z }));
        Assert.Equal(new[] { "a", string.Empty }, reader.ReadList<string>());
        // Read<double> throws NotImplementedException, which the test expects here.
        Assert.Throws<NotImplementedException>(() => reader.Read<double>());
    }

    [Fact]
    public void SyncObjectSelfTest_AddedInTheRunningGame_RunsItsThreeChecksAndLogsEachResult()
    {
        GameHost.Boot();
        var lines = new List<string>();
        Debug.Logged += lines.Add;
        try
        {
            new GameObject("SelfTest").AddComponent<GGSyncObject_TestBehaviour>();
            // One frame lets the new component run its checks and log their results.
            Frames(1);
        }
        finally { Debug.Logged -= lines.Add; }
        // Substring(17) removes the 17-character " ===== END TEST: " prefix, and TrimEnd strips
        // the trailing spaces and '=' signs; " ===== END TEST: SHA256 Hash =====" becomes "SHA256
        // Hash".
        Assert.Equal(new[] { "MiniJson Encoding", "SHA256 Hash", "GGSyncData" }, lines.Where(l => l.StartsWith(" ===== END TEST: ")).Select(l => l.Substring(17).TrimEnd(' ', '=')));
        Assert.Subset(new HashSet<string>(lines), new HashSet<string> { "decode int: PASSED!", "decode float: PASSED!", "decode unicode: PASSED!", "decode nested int: PASSED!", "multi-hash: PASSED!", "single-hash: PASSED!", "nested float: PASSED!", "missing value: PASSED!", "json encoding: PASSED!", "decoded float: PASSED!", "re-encode json: PASSED!" });
        // This line has more text after its PASSED! marker, so it is matched by prefix.
        Assert.Contains(lines, l => l.StartsWith("invalid value: PASSED!"));
    }
}
