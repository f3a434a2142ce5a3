// Stand-in for Unity's JsonUtility (UnityEngine): the serialized fields of a plain object to JSON and back, arrays,
// Lists and nested [Serializable] classes included; a UnityEngine.Object reference is written as {"instanceID": n}
// and read back as the live object with that id.
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            return Write(obj, obj.GetType()).ToJsonString(new JsonSerializerOptions { WriteIndented = prettyPrint });
        }

        public static T FromJson<T>(string json)
        {
            // Creates any type, MonoBehaviour and ScriptableObject included, whereas Unity's
            // JsonUtility.FromJson refuses types derived from UnityEngine.Object.
            object obj = Activator.CreateInstance(typeof(T), true);
            Read(obj, JsonNode.Parse(json) as JsonObject);
            return (T)obj;
        }

        static JsonNode Write(object v, Type t)
        {
            if (typeof(Object).IsAssignableFrom(t))
            {
                Object o = v as Object;
                return new JsonObject { ["instanceID"] = o == null ? 0 : o.GetInstanceID() };
            }
            if (t == typeof(string)) return JsonValue.Create((string)v ?? "");
            if (t == typeof(bool)) return JsonValue.Create((bool)v);
            if (t.IsEnum) return JsonValue.Create(Convert.ToInt32(v));
            if (t == typeof(float)) return JsonValue.Create((float)v);
            if (t == typeof(double)) return JsonValue.Create((double)v);
            if (t.IsPrimitive) return JsonValue.Create(Convert.ToInt64(v));
            if (t.IsArray || (t.IsGenericType && typeof(IList).IsAssignableFrom(t)))
            {
                Type element = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                JsonArray array = new JsonArray();
                if (v != null) foreach (object e in (IList)v) array.Add(Write(e, element));
                return array;
            }
            JsonObject node = new JsonObject();
            if (v == null) v = Activator.CreateInstance(t, true);
            foreach (FieldInfo f in Serialization.SerializedFields(t)) node[f.Name] = Write(f.GetValue(v), f.FieldType);
            return node;
        }

        static void Read(object obj, JsonObject node)
        {
            if (node == null) return;
            foreach (FieldInfo f in Serialization.SerializedFields(obj.GetType()))
                if (node.TryGetPropertyValue(f.Name, out JsonNode value)) f.SetValue(obj, Value(value, f.FieldType));
        }

        static object Value(JsonNode n, Type t)
        {
            if (n == null) return null;
            if (typeof(Object).IsAssignableFrom(t))
            {
                int id = n["instanceID"]?.GetValue<int>() ?? 0;
                Object o = Object.FindByInstanceID(id);
                return o != null && t.IsInstanceOfType(o) ? o : null;
            }
            if (t == typeof(string)) return n.GetValue<string>();
            if (t == typeof(bool)) return n.GetValue<bool>();
            if (t.IsEnum) return Enum.ToObject(t, n.GetValue<int>());
            if (t == typeof(float)) return (float)n.GetValue<double>();
            if (t == typeof(double)) return n.GetValue<double>();
            if (t.IsPrimitive) return Convert.ChangeType(n.GetValue<long>(), t, CultureInfo.InvariantCulture);
            if (t.IsArray)
            {
                JsonArray a = n.AsArray();
                Array result = Array.CreateInstance(t.GetElementType(), a.Count);
                for (int i = 0; i < a.Count; i++) result.SetValue(Value(a[i], t.GetElementType()), i);
                return result;
            }
            if (t.IsGenericType && typeof(IList).IsAssignableFrom(t))
            {
                IList list = (IList)Activator.CreateInstance(t);
                foreach (JsonNode e in n.AsArray()) list.Add(Value(e, t.GetGenericArguments()[0]));
                return list;
            }
            object obj = Activator.CreateInstance(t, true);
            Read(obj, n as JsonObject);
            return obj;
        }
    }
}
