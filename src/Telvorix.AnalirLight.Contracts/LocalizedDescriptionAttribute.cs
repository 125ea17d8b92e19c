/*
 * Description attribute that looks up its text in a resource set each time it is read; because
 * Description is overridden, EnumExtensions.GetDescription returns the looked-up text.
 */
using System;
using System.ComponentModel;
using System.Resources;

namespace Telvorix.AnalirLight.Contracts
{
   public class LocalizedDescriptionAttribute : DescriptionAttribute
    {
        private readonly string _resourceKey;
        private readonly ResourceManager _resource;

        public LocalizedDescriptionAttribute(string resourceKey, Type resourceType)
        {
            // The resource set is located through the given type.
            _resource = new ResourceManager(resourceType);
            _resourceKey = resourceKey;
        }

        public override string Description
        {
            get
            {
                var displayName = _resource.GetString(_resourceKey);
                // A missing or empty resource string falls back to the key itself.
                return string.IsNullOrEmpty(displayName)
                    ? _resourceKey
                    : displayName;
            }
        }
    }
}
