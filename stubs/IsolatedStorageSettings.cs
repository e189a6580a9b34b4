// Stand-in for the phone's application settings (System.IO.IsolatedStorage.IsolatedStorageSettings):
// keys and values kept in a file in the user's isolated storage, so they survive a restart. Each
// value is written with the name of its type and comes back as that type. Every change is written
// at once and every read goes to the file.
using System.Collections.Generic;
using System.Text.Json;

namespace System.IO.IsolatedStorage
{
    public sealed class IsolatedStorageSettings
    {
        private const string FileName = "ApplicationSettings.json";

        private IsolatedStorageSettings()
        {
        }

        public static IsolatedStorageSettings ApplicationSettings { get; } = new IsolatedStorageSettings();

        public object this[string key]
        {
            get
            {
                var entry = Read()[key];
                return entry.Value.Deserialize(Type.GetType(entry.Type));
            }
            set
            {
                var entries = Read();
                entries[key] = new Entry { Type = value.GetType().FullName, Value = JsonSerializer.SerializeToElement(value, value.GetType()) };
                Write(entries);
            }
        }

        public bool Contains(string key)
        {
            return Read().ContainsKey(key);
        }

        public void Clear()
        {
            Write(new Dictionary<string, Entry>());
        }

        private static Dictionary<string, Entry> Read()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForAssembly())
            {
                if (!store.FileExists(FileName))
                {
                    return new Dictionary<string, Entry>();
                }
                using (var stream = store.OpenFile(FileName, FileMode.Open))
                {
                    return JsonSerializer.Deserialize<Dictionary<string, Entry>>(stream);
                }
            }
        }

        private static void Write(Dictionary<string, Entry> entries)
        {
            using (var store = IsolatedStorageFile.GetUserStoreForAssembly())
            using (var stream = store.OpenFile(FileName, FileMode.Create))
            {
                JsonSerializer.Serialize(stream, entries);
            }
        }

        private class Entry
        {
            public string Type { get; set; }
            public JsonElement Value { get; set; }
        }
    }
}
