namespace QUALERIO.Properties {
    
    
    /// <summary>
    ///   Represents a strongly typed wrapper that derives from <see cref="global::System.Configuration.ApplicationSettingsBase" />.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "15.9.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        /// <summary>
        /// Gets the singleton instance of the <see cref="QUALERIO.Properties.Settings"/>.
        /// </summary>
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
    }
}
