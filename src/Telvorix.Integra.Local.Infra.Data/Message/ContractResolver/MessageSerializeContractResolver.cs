/*
 * Adjusts camel-case JSON naming for message types. Writable Data properties are left out of both
 * serialization and deserialization, and Id, Rev and Attachments map to underscore-prefixed names.
 * A single shared Instance lets the resolver's contract cache be reused across calls.
 */
using System;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Telvorix.Integra.Local.Infra.Data.Message.ContractResolver
{
    internal class MessageSerializeContractResolver : CamelCasePropertyNamesContractResolver
    {
        static MessageSerializeContractResolver()
        {
            Instance = new MessageSerializeContractResolver();
        }

        public static MessageSerializeContractResolver Instance { get; }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty property = base.CreateProperty(member, memberSerialization);

            // Names are already camel-cased by the base, hence the case-insensitive checks; a
            // read-only Data property is still written.
            if (property.PropertyName.Equals("Data", StringComparison.OrdinalIgnoreCase))
            {
                if (property.Writable)
                {
                    property.ShouldSerialize = _ => false;
                    property.ShouldDeserialize = _ => false;
                }
            }

            // Compared exactly, so only a property whose resolved name is literally
            // attachment_name is renamed.
            if (property.PropertyName == "attachment_name")
            {
                property.PropertyName = "data.bin";
            }

            if (property.PropertyName.Equals("Id", StringComparison.OrdinalIgnoreCase))
            {
                property.PropertyName = "_id";
            }

            if (property.PropertyName.Equals("Rev", StringComparison.OrdinalIgnoreCase))
            {
                property.PropertyName = "_rev";
            }

            if (property.PropertyName.Equals("Attachments", StringComparison.OrdinalIgnoreCase))
            {
                property.PropertyName = "_attachments";
            }

            return property;
        }
    }
}
