// Stand-in for the game engine's localization package: only the members the mod calls,
// plus the table list and AddEntry with which a host fills it.
using UnityEngine.Localization.Tables;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.Localization
{
    public class Locale
    {
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public readonly struct AsyncOperationHandle<T>
    {
        private readonly T Result;

        public AsyncOperationHandle(T result)
        {
            Result = result;
        }

        public T WaitForCompletion() => Result;
    }
}

namespace UnityEngine.Localization.Settings
{
    public static class LocalizationSettings
    {
        public static LocalizedStringDatabase StringDatabase { get; } = new();
    }

    public class LocalizedStringDatabase
    {
        public List<StringTable> Tables { get; } = new();

        /// <summary>
        /// This stub ignores the locale and hands back the shared list at once. Unity's
        /// GetAllTables loads the tables for the given locale asynchronously, or for the selected
        /// locale when the argument is null.
        /// </summary>
        public AsyncOperationHandle<IList<StringTable>> GetAllTables(Locale? locale)
        {
            return new AsyncOperationHandle<IList<StringTable>>(Tables);
        }
    }
}

namespace UnityEngine.Localization.Tables
{
    public class StringTable
    {
        private static long LastKeyId;
        private readonly Dictionary<long, StringTableEntry> Entries = new();

        public string TableCollectionName { get; set; } = string.Empty;
        public List<TableEntryData> TableData { get; } = new();
        public int Count => Entries.Count;

        public StringTableEntry? GetEntry(long keyId) => Entries.GetValueOrDefault(keyId);

        public StringTableEntry AddEntry(string key, string localized)
        {
            var data = new TableEntryData { m_Id = ++LastKeyId, m_Localized = localized };
            TableData.Add(data);
            return Entries[data.m_Id] = new StringTableEntry(key, data);
        }
    }

    public class TableEntryData
    {
        public long m_Id;
        public string m_Localized = string.Empty;
    }

    public class StringTableEntry
    {
        private readonly TableEntryData Data;

        public StringTableEntry(string key, TableEntryData data)
        {
            Key = key;
            Data = data;
        }

        public string Key { get; }
        public long KeyId => Data.m_Id;
        public string Value
        {
            get => Data.m_Localized;
            set => Data.m_Localized = value;
        }
    }
}
