// Replacement for the Save Game Free library's JSON serializer (the library is not in this
// project). It writes fields the way Unity serializes them (public fields and [SerializeField]
// private ones, no [NonSerialized] ones and no references to Unity objects) and hands the JSON
// work to Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;

namespace BayatGames.SaveGameFree.Serializers
{
    /// <summary>
    /// Turns an object into indented JSON and back through Newtonsoft.Json, using fields rather
    /// than properties. Serialize writes the whole JSON text into the stream, and Deserialize reads
    /// the stream to its end before parsing; both use one shared static settings object.
    /// FieldResolver decides which fields go into the JSON by walking the type and its base types.
    /// </summary>
    public class SaveGameJsonSerializer : ISaveGameSerializer
    {
        /// <summary>
        /// Replace makes loading overwrite lists and objects that field initializers already
        /// filled, instead of adding the loaded items to those defaults.
        /// </summary>
        private static readonly JsonSerializerSettings s_settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldResolver(),
            Formatting = Formatting.Indented,
            ObjectCreationHandling = ObjectCreationHandling.Replace
        };

        public void Serialize<T>(T obj, Stream stream, Encoding encoding)
        {
            // Disposing the writer also closes the stream it was given, so the stream can't be
            // written to after this call.
            using (StreamWriter writer = new StreamWriter(stream, encoding))
            {
                writer.Write(JsonConvert.SerializeObject(obj, typeof(T), s_settings));
            }
        }

        public T Deserialize<T>(Stream stream, Encoding encoding)
        {
            using (StreamReader reader = new StreamReader(stream, encoding))
            {
                return JsonConvert.DeserializeObject<T>(reader.ReadToEnd(), s_settings);
            }
        }

        private class FieldResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                List<MemberInfo> members = new List<MemberInfo>();
                // Stops before object. DeclaredOnly lists each level's own fields, so an inherited
                // public field is added once, by the type that declares it.
                for (Type type = objectType; type != null && type != typeof(object); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // This check comes first, so a public field still stays out when it is
                        // [NonSerialized] or holds a Unity object.
                        if (field.IsNotSerialized || typeof(UnityEngine.Object).IsAssignableFrom(field.FieldType))
                        {
                            continue;
                        }
                        if (field.IsPublic || field.IsDefined(typeof(SerializeField), true))
                        {
                            members.Add(field);
                        }
                    }
                }
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                // Without these, Newtonsoft would leave the private [SerializeField] fields unread
                // and unwritten. They are marked readable and writable like public ones.
                property.Readable = true;
                property.Writable = true;
                return property;
            }
        }
    }
}
