using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.ComponentModel;
using System.Globalization;

namespace QUALERIO
{

    /// <summary>
    /// Extension that converts resources and icons
    /// </summary>
    public class ResourcesExtension : MarkupExtension
    {
        /// <summary>
        /// WeakReference resource
        /// </summary>
        private readonly WeakReference _object;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="key">Key of the resource (= Property name)</param>
        public ResourcesExtension(string key)
        {
            Key = key;
        }

        /// <summary>
        /// Key of the resource (= Property name)
        /// </summary>
        [ConstructorArgument("key")]
        public string Key
        {
            get;
            set;
        }

        /// <summary>
        /// IValueConverter that converts resource values
        /// </summary>
        public IValueConverter Converter
        {
            get;
            set;
        }

        /// <summary>
        /// Converter Parameters
        /// </summary>
        public object ConverterParameter
        {
            get;
            set;
        }


        /// <summary>
        /// Converts resource values, depending on the resource, the actual converter 
        /// or a default System.ComponentModel converter will be used.
        /// </summary>
        /// <param name="serviceProvider">Service provider</param>
        /// <returns>Converted resource object</returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Without an IProvideValueTarget service there is no target property whose type could
            // be resolved, so null is returned rather than throwing.
            IProvideValueTarget target = serviceProvider.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget;
            if (target == null) { return null; }

            // The key is looked up by name in the project resources. ResourceManager.GetObject
            // returns null when no resource has that name.
            object value = Properties.Resources.ResourceManager.GetObject(this.Key);
            if (this.Converter != null)
            {
                // TargetProperty must be a DependencyProperty. On a plain CLR property the cast
                // throws InvalidCastException.
                value = this.Converter.Convert(value, ((DependencyProperty)target.TargetProperty).PropertyType, this.ConverterParameter, GetCulture());
                return value;
            }
            // Without a converter, the default TypeConverter of the target property's type
            // converts the raw resource value.
            return TypeDescriptor.GetConverter(((DependencyProperty)target.TargetProperty).PropertyType).ConvertFrom(value);
        }

        /// <summary>
        /// Gets the UI Culture
        /// </summary>
        /// <returns>UI Culture of the system</returns>
        private CultureInfo GetCulture()
        {
            return CultureInfo.DefaultThreadCurrentUICulture ?? CultureInfo.CurrentUICulture;
        }

    }
}
