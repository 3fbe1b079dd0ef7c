/*
 * Drives the mod end to end through the stubs. Each test fills the shared static table list,
 * creates the mod from its assembly's MelonInfo attribute, raises a scene load, and then checks
 * the tables and Mods/LanguageLoader/Lang.json. Every test instance moves the process's current
 * directory into a fresh temporary folder, so the relative Lang.json path lands there. On Dispose
 * it restores the directory and deletes the folder. Because the current directory and the table
 * list are process-wide, parallel runs are turned off.
 */
using System.Reflection;
using MelonLoader;
using Newtonsoft.Json;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;
using Xunit;
using static WindblownLanguageLoader.WindblownLanguageMod;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WindblownLanguageLoader.Tests
{
    public class WindblownLanguageModTests : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so this captures the directory as it
        /// was before the switch to WorkFolder.
        /// </summary>
        private readonly string StartFolder = Directory.GetCurrentDirectory();
        private readonly string WorkFolder = Directory.CreateTempSubdirectory().FullName;
        /// <summary>
        /// This is the same static list the mod reads, so Fill changes what the mod sees. Earlier
        /// tests' tables stay in it until Fill clears it.
        /// </summary>
        private readonly List<StringTable> Tables = LocalizationSettings.StringDatabase.Tables;

        private string LangPath => Path.Combine(WorkFolder, "Mods/LanguageLoader/Lang.json");

        public WindblownLanguageModTests()
        {
            Directory.SetCurrentDirectory(WorkFolder);
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(StartFolder);
            Directory.Delete(WorkFolder, true);
        }

        /// <summary>
        /// Clears first because the list outlives each test. Fill(2) gives Table0 with "Hello
        /// 0"/"Goodbye 0" and Table1 with "Hello 1"/"Goodbye 1". Key ids keep rising across tests
        /// because the stub's counter is static.
        /// </summary>
        private void Fill(int count)
        {
            Tables.Clear();
            for (int i = 0; i < count; i++)
            {
                var table = new StringTable { TableCollectionName = $"Table{i}" };
                table.AddEntry("Greeting", $"Hello {i}");
                table.AddEntry("Farewell", $"Goodbye {i}");
                Tables.Add(table);
            }
        }

        /// <summary>
        /// Builds a new mod instance per call, the way the host program does, through the type
        /// named in the assembly attribute.
        /// </summary>
        private static void LoadScene()
        {
            var info = typeof(WindblownLanguageMod).Assembly.GetCustomAttribute<MelonInfoAttribute>()!;
            ((MelonMod)Activator.CreateInstance(info.SystemType)!).OnSceneWasLoaded(0, "Scene");
        }

        /// <summary>
        /// Gives one "Name/Value" string per entry, in table and entry order. Index 0 is therefore
        /// the first entry of the first table, for example "Table0/Hello 0".
        /// </summary>
        private List<string> Shown() =>
            Tables.SelectMany(t => t.TableData.Select(d => $"{t.TableCollectionName}/{t.GetEntry(d.m_Id)!.Value}")).ToList();

        /// <summary>
        /// Assert.Equal compares whole sequences, so the file must hold exactly the first twenty
        /// table names in order. Each table's key ids, keys and values must also appear in
        /// TableData order.
        /// </summary>
        private void AssertExported()
        {
            var exported = JsonConvert.DeserializeObject<List<TableData>>(File.ReadAllText(LangPath))!;
            Assert.Equal(Tables.Take(20).Select(t => t.TableCollectionName), exported.Select(t => t.TableName));
            for (int i = 0; i < 20; i++)
            {
                var entries = Tables[i].TableData.Select(d => Tables[i].GetEntry(d.m_Id)!);
                Assert.Equal(entries.Select(e => (e.KeyId, e.Key, e.Value)),
                    exported[i].Entries.Select(e => (e.KeyID, e.Key, e.Value)));
            }
        }

        [Fact]
        public void FirstRunMakesTheFolderAndExportsTheFirstTwentyTables()
        {
            // Twenty-one tables show that the export stops at twenty. No folder exists beforehand.
            Fill(21);
            LoadScene();
            AssertExported();
        }

        [Fact]
        public void ExportsWhenTheFolderExistsWithoutLangJson()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(LangPath)!);
            Fill(20);
            LoadScene();
            AssertExported();
        }

        [Fact]
        public void ImportAppliesValuesByPositionNameAndKeyIdAndLeavesLangJsonAsItIs()
        {
            Fill(2);
            // The first table matches by name. It has one real key id and id -1, which matches
            // nothing and must be skipped. The second name differs from Table1, so its value must
            // not apply even though its key id exists. Only expected[0] changes.
            var file = new List<TableData>
            {
                new() { TableName = "Table0", Entries = { new() { KeyID = Tables[0].TableData[0].m_Id, Value = "Edited" }, new() { KeyID = -1, Value = "Lost" } } },
                new() { TableName = "Renamed", Entries = { new() { KeyID = Tables[1].TableData[0].m_Id, Value = "Ignored" } } },
            };
            var json = JsonConvert.SerializeObject(file);
            Directory.CreateDirectory(Path.GetDirectoryName(LangPath)!);
            File.WriteAllText(LangPath, json);
            var expected = Shown();
            expected[0] = "Table0/Edited";

            LoadScene();

            Assert.Equal(expected, Shown());
            // Compares the text exactly, so importing must not rewrite the file.
            Assert.Equal(json, File.ReadAllText(LangPath));
        }

        [Fact]
        public void MalformedLangJsonThrowsAndChangesNoTable()
        {
            Fill(2);
            Directory.CreateDirectory(Path.GetDirectoryName(LangPath)!);
            File.WriteAllText(LangPath, "[{ \"TableName\": ");
            var before = Shown();

            // ThrowsAny also accepts subclasses such as JsonReaderException. The comparison after
            // it shows that no table value changed.
            Assert.ThrowsAny<JsonException>(LoadScene);
            Assert.Equal(before, Shown());
        }
    }
}
