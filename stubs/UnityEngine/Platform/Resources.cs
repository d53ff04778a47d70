// Stand-in for Unity's Resources and JsonUtility (UnityEngine): Resources answer from the assets the host registers by path; JsonUtility hands on to System.Text.Json over public and [SerializeField] fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, List<Object>> assets = new Dictionary<string, List<Object>>(StringComparer.OrdinalIgnoreCase);

        static Resources()
        {
            EngineLoop.ResetHandlers += assets.Clear;
        }

        /// <summary>
        /// Unity wants a Resources path without an extension and finds nothing when one is given.
        /// Here a trailing extension and any outer slashes are dropped, so "/Sprites/Hero.png" and
        /// "Sprites/Hero" reach the same key.
        /// </summary>
        private static string Normalize(string path)
        {
            string p = (path ?? string.Empty).Replace('\\', '/').Trim('/');
            int dot = p.LastIndexOf('.');
            if (dot > p.LastIndexOf('/') && dot >= 0)
            {
                p = p.Substring(0, dot);
            }
            return p;
        }

        // Stand-in only: the host makes an asset loadable under a Resources path (no extension, e.g. "Sprites/Hero").
        public static void Register(string path, Object asset)
        {
            string key = Normalize(path);
            List<Object> list;
            if (!assets.TryGetValue(key, out list))
            {
                list = new List<Object>();
                assets[key] = list;
            }
            list.Remove(asset);
            list.Add(asset);
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            List<Object> list;
            if (!assets.TryGetValue(Normalize(path), out list))
            {
                return null;
            }
            foreach (Object o in list)
            {
                if (o != null && systemTypeInstance.IsInstanceOfType(o))
                {
                    return o;
                }
            }
            return null;
        }

        /// <summary>
        /// Does nothing, where Unity frees the asset's memory; a registered asset stays loadable.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload)
        {
        }
    }

    public static class JsonUtility
    {
        private static JsonSerializerOptions s_Compact;
        private static JsonSerializerOptions s_Pretty;

        private static JsonSerializerOptions Options(bool pretty)
        {
            if (s_Compact == null)
            {
                s_Compact = MakeOptions(false);
                s_Pretty = MakeOptions(true);
            }
            return pretty ? s_Pretty : s_Compact;
        }

        private static JsonSerializerOptions MakeOptions(bool pretty)
        {
            DefaultJsonTypeInfoResolver resolver = new DefaultJsonTypeInfoResolver();
            resolver.Modifiers.Add(UseSerializedFields);
            JsonSerializerOptions o = new JsonSerializerOptions
            {
                TypeInfoResolver = resolver,
                IncludeFields = true,
                WriteIndented = pretty,
                IndentSize = 4,
                NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
                MaxDepth = 64
            };
            o.Converters.Add(new ObjectReferenceConverterFactory());
            return o;
        }

        // The fields Unity's serializer writes: public or [SerializeField], not [NonSerialized], of a serializable type; engine base classes' own fields are left out.
        internal static List<FieldInfo> SerializedFields(Type type)
        {
            List<FieldInfo> result = new List<FieldInfo>();
            List<Type> chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                chain.Insert(0, t);
            }
            foreach (Type t in chain)
            {
                if (typeof(Object).IsAssignableFrom(t) && t.Assembly == typeof(Object).Assembly)
                {
                    continue;
                }
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly || f.IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute), false))
                    {
                        continue;
                    }
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true))
                    {
                        continue;
                    }
                    if (!CanSerialize(f.FieldType))
                    {
                        continue;
                    }
                    result.Add(f);
                }
            }
            return result;
        }

        private static bool CanSerialize(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t == typeof(decimal) || t == typeof(DateTime) || t == typeof(TimeSpan) || t == typeof(Guid) || t == typeof(DateTimeOffset))
            {
                return false;
            }
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && CanSerializeElement(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return CanSerializeElement(t.GetGenericArguments()[0]);
            }
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsPointer || typeof(IDictionary).IsAssignableFrom(t) || t.IsGenericTypeDefinition)
            {
                return false;
            }
            if (t.Assembly == typeof(Object).Assembly)
            {
                return true;
            }
            return t.IsSerializable || t.IsDefined(typeof(SerializableAttribute), false);
        }

        private static bool CanSerializeElement(Type t)
        {
            if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
            {
                return false;
            }
            return CanSerialize(t);
        }

        private static void UseSerializedFields(JsonTypeInfo info)
        {
            if (info.Kind != JsonTypeInfoKind.Object || typeof(Object).IsAssignableFrom(info.Type))
            {
                return;
            }
            info.Properties.Clear();
            foreach (FieldInfo f in SerializedFields(info.Type))
            {
                FieldInfo field = f;
                JsonPropertyInfo p = info.CreateJsonPropertyInfo(field.FieldType, field.Name);
                p.Get = obj => field.GetValue(obj);
                p.Set = (obj, value) => field.SetValue(obj, value);
                info.Properties.Add(p);
            }
            if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(info.Type))
            {
                info.OnSerializing = obj => ((ISerializationCallbackReceiver)obj).OnBeforeSerialize();
                info.OnDeserialized = obj => ((ISerializationCallbackReceiver)obj).OnAfterDeserialize();
            }
            if (info.CreateObject == null && !info.Type.IsValueType)
            {
                Type type = info.Type;
                // Unity's serializer also builds classes that have no parameterless constructor.
                info.CreateObject = () => type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(type, true)
                    : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            }
        }

        // Unity writes a reference to an engine object as its instance id; reading one back gives null.
        private sealed class ObjectReferenceConverterFactory : JsonConverterFactory
        {
            public override bool CanConvert(Type typeToConvert)
            {
                return typeof(Object).IsAssignableFrom(typeToConvert);
            }

            public override JsonConverter CreateConverter(Type typeToConvert, JsonSerializerOptions options)
            {
                return (JsonConverter)Activator.CreateInstance(typeof(ObjectReferenceConverter<>).MakeGenericType(typeToConvert));
            }
        }

        private sealed class ObjectReferenceConverter<T> : JsonConverter<T> where T : Object
        {
            public override T Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
            {
                reader.Skip();
                return null;
            }

            public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options)
            {
                writer.WriteStartObject();
                writer.WriteNumber("instanceID", (object)value != null && value ? value.GetInstanceID() : 0);
                writer.WriteEndObject();
            }
        }

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return string.Empty;
            }
            Type type = obj.GetType();
            if (type.IsPrimitive || type == typeof(string) || type.IsArray || typeof(IEnumerable).IsAssignableFrom(type))
            {
                return "{}";
            }
            JsonSerializerOptions options = Options(prettyPrint);
            (obj as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            using (System.IO.MemoryStream stream = new System.IO.MemoryStream())
            {
                using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = prettyPrint, IndentSize = 4, SkipValidation = false }))
                {
                    writer.WriteStartObject();
                    foreach (FieldInfo f in SerializedFields(type))
                    {
                        writer.WritePropertyName(f.Name);
                        JsonSerializer.Serialize(writer, f.GetValue(obj), f.FieldType, options);
                    }
                    writer.WriteEndObject();
                }
                return System.Text.Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            }
            object result = Activator.CreateInstance(type, true);
            Overwrite(json, result);
            return result;
        }

        private static void Overwrite(string json, object target)
        {
            JsonSerializerOptions options = Options(false);
            using (JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object)
                {
                    throw new ArgumentException("JSON parse error: the root is not an object.");
                }
                foreach (FieldInfo f in SerializedFields(target.GetType()))
                {
                    JsonElement value;
                    if (!doc.RootElement.TryGetProperty(f.Name, out value))
                    {
                        continue;
                    }
                    if (typeof(Object).IsAssignableFrom(f.FieldType))
                    {
                        continue;
                    }
                    f.SetValue(target, value.Deserialize(f.FieldType, options));
                }
            }
            (target as ISerializationCallbackReceiver)?.OnAfterDeserialize();
        }
    }
}
