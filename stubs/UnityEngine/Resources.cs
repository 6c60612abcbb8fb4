// Stand-in for Unity's Resources: Load<T> reads <build folder>/Resources/<path>.json into a new
// ScriptableObject (ScriptableObject.CreateInstance); null when the file is absent.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            if (!File.Exists(file)) return null;
            var o = (T)typeof(ScriptableObject).GetMethod("CreateInstance", Type.EmptyTypes).MakeGenericMethod(typeof(T)).Invoke(null, null);
            JsonUtility.FromJsonOverwrite(File.ReadAllText(file), o);
            o.name = Path.GetFileName(path);
            return o;
        }
    }
}
