namespace QUALERIO.Controls {
    using System;
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class ControlStrings {
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ControlStrings() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("QUALERIO.Controls.ControlStrings", typeof(ControlStrings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string AddLicense {
            get {
                return ResourceManager.GetString("AddLicense", resourceCulture);
            }
        }
        
        public static string BuyNow {
            get {
                return ResourceManager.GetString("BuyNow", resourceCulture);
            }
        }
        
        public static string CaptchaInfo {
            get {
                return ResourceManager.GetString("CaptchaInfo", resourceCulture);
            }
        }
        
        public static string CaptchaText {
            get {
                return ResourceManager.GetString("CaptchaText", resourceCulture);
            }
        }
        
        public static string Comment {
            get {
                return ResourceManager.GetString("Comment", resourceCulture);
            }
        }
        
        public static string DelExternal {
            get {
                return ResourceManager.GetString("DelExternal", resourceCulture);
            }
        }
        
        public static string DiskID {
            get {
                return ResourceManager.GetString("DiskID", resourceCulture);
            }
        }
        
        public static string DriveName {
            get {
                return ResourceManager.GetString("DriveName", resourceCulture);
            }
        }
        
        public static string DriveNumber {
            get {
                return ResourceManager.GetString("DriveNumber", resourceCulture);
            }
        }
        
        public static string ErrorFormTitle {
            get {
                return ResourceManager.GetString("ErrorFormTitle", resourceCulture);
            }
        }
        
        public static string FileSystem {
            get {
                return ResourceManager.GetString("FileSystem", resourceCulture);
            }
        }
        
        public static string invalidCaptcha {
            get {
                return ResourceManager.GetString("invalidCaptcha", resourceCulture);
            }
        }
        
        public static string NoPath {
            get {
                return ResourceManager.GetString("NoPath", resourceCulture);
            }
        }
        
        public static string NoReportWarning {
            get {
                return ResourceManager.GetString("NoReportWarning", resourceCulture);
            }
        }
        
        public static string NotNow {
            get {
                return ResourceManager.GetString("NotNow", resourceCulture);
            }
        }
        
        public static string RememberDecision {
            get {
                return ResourceManager.GetString("RememberDecision", resourceCulture);
            }
        }
        
        public static string SaveTEReports {
            get {
                return ResourceManager.GetString("SaveTEReports", resourceCulture);
            }
        }
        
        public static string Size {
            get {
                return ResourceManager.GetString("Size", resourceCulture);
            }
        }
        
        public static string TETitel {
            get {
                return ResourceManager.GetString("TETitel", resourceCulture);
            }
        }
        
        public static string TotalEraseInfo {
            get {
                return ResourceManager.GetString("TotalEraseInfo", resourceCulture);
            }
        }
        
        public static string Type {
            get {
                return ResourceManager.GetString("Type", resourceCulture);
            }
        }
    }
}
