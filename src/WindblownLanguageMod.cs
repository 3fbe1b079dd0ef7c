/*
 * On each scene load, loads every Unity Localization string table, then either applies text
 * overrides from Mods/LanguageLoader/Lang.json or, when that file is missing, exports tables into
 * it. The JSON is a list of TableData objects, each holding EntryData items, and the same shape
 * serves export and import. The first run creates the folder and file, and later runs read the
 * file back after it is edited. Overrides change entries in memory only.
 */
using MelonLoader;
using Newtonsoft.Json;
using UnityEngine.Localization.Tables;
using UnityEngine.Localization.Settings;

[assembly: MelonInfo(typeof(WindblownLanguageLoader.WindblownLanguageMod), "WindblownLanguageLoader", "1.0.0", null)]

namespace WindblownLanguageLoader
{
    public class WindblownLanguageMod : MelonMod
    {
        /// <summary>
        /// JSON shape of one table: the table collection name plus its entries, in the order they
        /// were exported.
        /// </summary>
        public class TableData
        {
            public string TableName { get; set; } = string.Empty;
            public List<EntryData> Entries { get; set; } = new();
        }
        /// <summary>
        /// One exported entry; import looks entries up by KeyID alone, so Key is written out but
        /// never read back.
        /// </summary>
        public class EntryData
        {
            public long KeyID { get; set; }
            public string Key { get; set; } = string.Empty;
            public string Value { get; set; } = string.Empty;
        }
        /// <summary>
        /// Overwrites the whole file; an IOException is caught and dropped with no log, so a failed
        /// write just leaves no updated file, while other exception types still propagate.
        /// </summary>
        void WriteJsonToFile(string jsonData, string filePath)
        {
            try
            {
                // Write the JSON data to a file
                File.WriteAllText(filePath, jsonData);
            }
            catch (IOException)
            {
            }
        }
        public override void OnSceneWasLoaded(int buildIndex, string sceneName)
        {
            // WaitForCompletion blocks until the asynchronous load finishes, so the table list
            // below is complete; both import and export address tables by their position in this
            // list.
            var Lang = LocalizationSettings.StringDatabase.GetAllTables(null).WaitForCompletion();
            // Check if mod folder exists
            if (Directory.Exists(Directory.GetCurrentDirectory() + "/Mods/LanguageLoader"))
            {
                // Check if Lang.json exists
                if (File.Exists(Directory.GetCurrentDirectory() + "/Mods/LanguageLoader/Lang.json"))
                {
                    string LangJson = File.ReadAllText(Directory.GetCurrentDirectory() + "/Mods/LanguageLoader/Lang.json");
                    if (Lang == null)
                    {
                        LoggerInstance.Error("Tables are null");
                        throw new ArgumentNullException(nameof(Lang));
                    }
                    List<TableData>? DeserializedTableCollections = JsonConvert.DeserializeObject<List<TableData>>(LangJson);
                    // JSON element k is paired with loaded table k by position, not looked up by
                    // name.
                    int TableIndex = 0;
                    DeserializedTableCollections.ForEach(tableData =>
                    {
                        var Table = Lang[TableIndex];
                        // The name must match at the same position; for example, if the second
                        // JSON element names "UI" but the second loaded table is another
                        // collection, none of that element's entries are applied.
                        if (Table.TableCollectionName == tableData.TableName)
                        {
                            tableData.Entries.ForEach(entryData =>
                            {
                                // Lookup uses the numeric KeyID; ids the table doesn't know are
                                // skipped without a message.
                                var Entry = Table.GetEntry(entryData.KeyID);
                                if (Entry != null)
                                {
                                    Entry.Value = entryData.Value;
                                }
                            });
                        }
                        // Advanced whether or not the names matched, keeping the positional
                        // pairing aligned.
                        TableIndex += 1;
                    });
                    // Returning here keeps the export below from overwriting the file that was
                    // just read.
                    return;
                }
                // Write Lang.json
                List<TableData> TableCollections = new();
                if (Lang == null)
                {
                    LoggerInstance.Error("Tables are null");
                    throw new ArgumentNullException(nameof(Lang));
                }
                // Exports the tables at positions 0 through 19 only.
                for (int i = 0; i < 20; i++)
                {
                    List<EntryData> Entries = new();
                    int n = Lang[i].Count;
                    for (int v = 0; v < n; v++)
                    {
                        // Walks the table's raw entry data by position and resolves each item
                        // through its m_Id; unresolved items are logged and left out of the
                        // export.
                        var Entry = Lang[i].GetEntry(Lang[i].TableData[v].m_Id);
                        if (Entry != null)
                        {
                            Entries.Add(new EntryData
                            {
                                Key = Entry.Key,
                                KeyID = Entry.KeyId,
                                Value = Entry.Value
                            });
                        }
                        else
                        {
                            LoggerInstance.Error("Failed to get entry from table");
                        }
                    }
                    // Added even when no entries resolved, so the table still appears with an
                    // empty list.
                    TableCollections.Add(new TableData
                    {
                        TableName = Lang[i].TableCollectionName,
                        Entries = Entries
                    });
                }
                // Indented so the file stays readable for hand editing before the next load.
                var jsonData = JsonConvert.SerializeObject(TableCollections, Formatting.Indented);
                WriteJsonToFile(jsonData, Directory.GetCurrentDirectory() + "/Mods/LanguageLoader/Lang.json");
            }
            else
            {
                // The folder is created first so the write below has a place to go; the export
                // that follows matches the one above.
                Directory.CreateDirectory(Directory.GetCurrentDirectory() + "/Mods/LanguageLoader");
                // Write Lang.json
                List<TableData> TableCollections = new();
                if (Lang == null)
                {
                    LoggerInstance.Error("Tables are null");
                    throw new ArgumentNullException(nameof(Lang));
                }
                for (int i = 0; i < 20; i++)
                {
                    List<EntryData> Entries = new();
                    int n = Lang[i].Count;
                    for (int v = 0; v < n; v++)
                    {
                        var Entry = Lang[i].GetEntry(Lang[i].TableData[v].m_Id);
                        if (Entry != null)
                        {
                            Entries.Add(new EntryData
                            {
                                Key = Entry.Key,
                                KeyID = Entry.KeyId,
                                Value = Entry.Value
                            });
                        }
                        else
                        {
                            LoggerInstance.Error("Failed to get entry from table");
                        }
                    }
                    TableCollections.Add(new TableData
                    {
                        TableName = Lang[i].TableCollectionName,
                        Entries = Entries
                    });
                }
                var jsonData = JsonConvert.SerializeObject(TableCollections, Formatting.Indented);
                WriteJsonToFile(jsonData, Directory.GetCurrentDirectory() + "/Mods/LanguageLoader/Lang.json");
            }
        }
    }
}
