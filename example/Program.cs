// Plays the host's part: the game fills its string tables, the loader loads the mod, a scene loads.
using System.Reflection;
using MelonLoader;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;

var tables = LocalizationSettings.StringDatabase.Tables;
for (int i = 1; i <= 20; i++)
{
    var table = new StringTable { TableCollectionName = $"Table{i:00}" };
    table.AddEntry("Greeting", $"Hello from table {i}");
    table.AddEntry("Farewell", $"Goodbye from table {i}");
    tables.Add(table);
}

var info = Assembly.Load("WindblownLanguageLoader").GetCustomAttribute<MelonInfoAttribute>()!;
var mod = (MelonMod)Activator.CreateInstance(info.SystemType)!;
mod.OnSceneWasLoaded(0, "MainMenu");

foreach (var table in tables)
{
    foreach (var data in table.TableData)
    {
        var entry = table.GetEntry(data.m_Id)!;
        Console.WriteLine($"{table.TableCollectionName}/{entry.Key} = {entry.Value}");
    }
}
