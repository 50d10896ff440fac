// Stand-in for TigerForge.EasyFileSave (a save-file asset): keeps added values in memory and really writes
// them to, and reads them from, a file named after the save in Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace TigerForge
{
    public class EasyFileSave
    {
        readonly string path;
        readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public EasyFileSave(string name)
        {
            path = Path.Combine(UnityEngine.Application.persistentDataPath, name + ".dat");
        }

        public void Add(string key, int value) => values[key] = value.ToString();
        public void Add(string key, bool value) => values[key] = value.ToString();

        public bool Save()
        {
            File.WriteAllLines(path, values.Select(pair => pair.Key + "=" + pair.Value));
            return true;
        }

        public bool Load()
        {
            if (!File.Exists(path))
            {
                return false;
            }
            foreach (string line in File.ReadAllLines(path))
            {
                int split = line.IndexOf('=');
                if (split > 0)
                {
                    values[line.Substring(0, split)] = line.Substring(split + 1);
                }
            }
            return true;
        }

        public int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out string value) && int.TryParse(value, out int result) ? result : defaultValue;
        public bool GetBool(string key, bool defaultValue = false) => values.TryGetValue(key, out string value) && bool.TryParse(value, out bool result) ? result : defaultValue;
        public void Dispose() => values.Clear();

        public void Delete()
        {
            values.Clear();
            File.Delete(path);
        }
    }
}
