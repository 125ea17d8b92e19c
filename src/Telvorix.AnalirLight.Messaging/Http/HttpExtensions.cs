/*
 * Turns an object's public properties into multipart form data for upload. Reflection finds each
 * runtime type's properties once and caches them in a dictionary shared across threads. Each
 * readable property becomes a text part, a JSON array part or a file stream part, depending on its
 * declared type. IsSimpleType decides which properties are sent as plain text.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Web;
using Telvorix.AnalirLight.Contracts.Messaging;
using System.Net.Http.Formatting;
using Newtonsoft.Json;

namespace Telvorix.AnalirLight.Messaging.Http
{
    public static class HttpExtensions
    {
        /// <summary>
        /// Keyed by runtime type, so one shared property list serves every call with an object of
        /// that type.
        /// </summary>
        static ConcurrentDictionary<Type, IEnumerable<PropertyInfo>> _cache = new ConcurrentDictionary<Type, IEnumerable<PropertyInfo>>();
        public static MultipartFormDataContent ToMultiPartFormDataContent<T>(this T vm)
        {
            if (vm == null)
                return null;

            var tForm = vm.GetType();
            IEnumerable<PropertyInfo> properties = Enumerable.Empty<PropertyInfo>();
            // If another thread adds the same type first, TryAdd returns false and the list
            // fetched here is still used.
            if (!_cache.ContainsKey(tForm))
            {
                properties = tForm.GetProperties();
                _cache.TryAdd(tForm, properties);
            }
            else
            {
                _cache.TryGetValue(tForm, out properties);
            }

            // A fresh random boundary per call, so part separators differ on every request.
            var content = new MultipartFormDataContent("Upload----" + Guid.NewGuid().ToString("n"));

            foreach (var prop in properties.Where(e => e.CanRead))
            {
                if (IsSimpleType(prop.PropertyType))
                {
                    // A null value is sent as an empty string, so the field name is always present
                    // in the form.
                    content.Add(new StringContent(prop.CanRead ? prop.GetValue(vm)?.ToString() ?? string.Empty : string.Empty), prop.Name);
                    continue;
                }

                // Matches only properties declared exactly as IList<int>. A null or empty list
                // falls through, matches no later branch and adds no part.
                if (prop.PropertyType.Equals(typeof (IList<int>)))
                {
                    var obj = prop.GetValue(vm) as IList<int>;
                    if (obj != null && obj.Any())
                    {
                        content.Add(new StringContent(JsonConvert.SerializeObject(obj)), prop.Name);
                        continue;
                    }
                }

                // File uploads are read through reflection on the property's declared type. The
                // InputStream becomes the part body, with FileName as the part's file name and
                // ContentType as its media type header.
                if (typeof(HttpPostedFileBase).IsAssignableFrom(prop.PropertyType))
                {
                    var obj = prop.GetValue(vm) == null ? null : prop.PropertyType.GetProperty("InputStream").GetValue(prop.GetValue(vm)) as Stream;
                    if (obj != null)
                    {
                        var fileName = prop.PropertyType.GetProperty("FileName").GetValue(prop.GetValue(vm))?.ToString();
                        var mediaType = prop.PropertyType.GetProperty("ContentType").GetValue(prop.GetValue(vm))?.ToString();
                        var streamContent = new StreamContent(obj);
                        streamContent.Headers.ContentType = new MediaTypeHeaderValue(mediaType);
                        content.Add(streamContent, prop.Name, fileName);
                        continue;
                    }
                }
            }
            
            return content;
        }

        /// <summary>
        /// True for value types (so enums, structs and nullable values), strings and any type whose
        /// TypeCode is not Object. For example, a Guid? property counts as simple and is sent via
        /// ToString.
        /// </summary>
        public static bool IsSimpleType(Type type)
        {
            return type.IsValueType || type.IsPrimitive ||
                   new[] { typeof(String), typeof(Decimal), typeof(DateTime), typeof(DateTimeOffset), typeof(TimeSpan), typeof(Guid) }
                       .Contains(type) || Convert.GetTypeCode(type) != TypeCode.Object;
        }
    }
}
