namespace BriraLia.CalveBex.Properties {
    using System;


    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("BriraLia.CalveBex.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static System.Drawing.Bitmap Add {
            get {
                object obj = ResourceManager.GetObject("Add", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string AutomaticGVLGenerationWarning {
            get {
                return ResourceManager.GetString("AutomaticGVLGenerationWarning", resourceCulture);
            }
        }
        
        internal static string BoolVariableTypeRequired {
            get {
                return ResourceManager.GetString("BoolVariableTypeRequired", resourceCulture);
            }
        }
        
        internal static string Continued {
            get {
                return ResourceManager.GetString("Continued", resourceCulture);
            }
        }
        
        internal static string DefaultBooleanPrompt {
            get {
                return ResourceManager.GetString("DefaultBooleanPrompt", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap Delete {
            get {
                object obj = ResourceManager.GetObject("Delete", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string Description {
            get {
                return ResourceManager.GetString("Description", resourceCulture);
            }
        }
        
        internal static string Ellipsis {
            get {
                return ResourceManager.GetString("Ellipsis", resourceCulture);
            }
        }
        
        internal static string Enabled {
            get {
                return ResourceManager.GetString("Enabled", resourceCulture);
            }
        }
        
        internal static string Failed {
            get {
                return ResourceManager.GetString("Failed", resourceCulture);
            }
        }
        
        internal static string False {
            get {
                return ResourceManager.GetString("False", resourceCulture);
            }
        }
        
        internal static string GetParameterNoDeviceProvidedException {
            get {
                return ResourceManager.GetString("GetParameterNoDeviceProvidedException", resourceCulture);
            }
        }
        
        internal static string HideGrid {
            get {
                return ResourceManager.GetString("HideGrid", resourceCulture);
            }
        }
        
        internal static string HidePointDetails {
            get {
                return ResourceManager.GetString("HidePointDetails", resourceCulture);
            }
        }
        
        internal static string IllegalTypeWarning {
            get {
                return ResourceManager.GetString("IllegalTypeWarning", resourceCulture);
            }
        }
        
        internal static string IOMapping {
            get {
                return ResourceManager.GetString("IOMapping", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap LeftArrow {
            get {
                object obj = ResourceManager.GetObject("LeftArrow", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string Mapping {
            get {
                return ResourceManager.GetString("Mapping", resourceCulture);
            }
        }
        
        internal static string MaxPointsAllocated {
            get {
                return ResourceManager.GetString("MaxPointsAllocated", resourceCulture);
            }
        }
        
        internal static string MinPointsAllocated {
            get {
                return ResourceManager.GetString("MinPointsAllocated", resourceCulture);
            }
        }
        
        internal static string MissingOrUnknownVariable {
            get {
                return ResourceManager.GetString("MissingOrUnknownVariable", resourceCulture);
            }
        }
        
        internal static string ModuleIdNotFoundException {
            get {
                return ResourceManager.GetString("ModuleIdNotFoundException", resourceCulture);
            }
        }
        
        internal static string Name {
            get {
                return ResourceManager.GetString("Name", resourceCulture);
            }
        }
        
        internal static string NotPossibleToLoadPlugin {
            get {
                return ResourceManager.GetString("NotPossibleToLoadPlugin", resourceCulture);
            }
        }
        
        internal static string PageName {
            get {
                return ResourceManager.GetString("PageName", resourceCulture);
            }
        }
        
        internal static string ParameterIdNotFoundException {
            get {
                return ResourceManager.GetString("ParameterIdNotFoundException", resourceCulture);
            }
        }
        
        internal static string Parameters {
            get {
                return ResourceManager.GetString("Parameters", resourceCulture);
            }
        }
        
        internal static string ParameterValueNotRetrievedException {
            get {
                return ResourceManager.GetString("ParameterValueNotRetrievedException", resourceCulture);
            }
        }
        
        internal static string Point {
            get {
                return ResourceManager.GetString("Point", resourceCulture);
            }
        }
        
        internal static string PointNamesMustBeUnique {
            get {
                return ResourceManager.GetString("PointNamesMustBeUnique", resourceCulture);
            }
        }
        
        internal static string RecordingPoint {
            get {
                return ResourceManager.GetString("RecordingPoint", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap RightArrow {
            get {
                object obj = ResourceManager.GetObject("RightArrow", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string SetParameterModuleIdNotFound {
            get {
                return ResourceManager.GetString("SetParameterModuleIdNotFound", resourceCulture);
            }
        }
        
        internal static string SetParameterNodeviceProvidedException {
            get {
                return ResourceManager.GetString("SetParameterNodeviceProvidedException", resourceCulture);
            }
        }
        
        internal static string SetParameterParameterIdNotFound {
            get {
                return ResourceManager.GetString("SetParameterParameterIdNotFound", resourceCulture);
            }
        }
        
        internal static string ShowGrid {
            get {
                return ResourceManager.GetString("ShowGrid", resourceCulture);
            }
        }
        
        internal static string ShowPointDetails {
            get {
                return ResourceManager.GetString("ShowPointDetails", resourceCulture);
            }
        }
        
        internal static string Task {
            get {
                return ResourceManager.GetString("Task", resourceCulture);
            }
        }
        
        internal static string ThreeDashes {
            get {
                return ResourceManager.GetString("ThreeDashes", resourceCulture);
            }
        }
        
        internal static string True {
            get {
                return ResourceManager.GetString("True", resourceCulture);
            }
        }
        
        internal static string Type {
            get {
                return ResourceManager.GetString("Type", resourceCulture);
            }
        }
        
        internal static string Value {
            get {
                return ResourceManager.GetString("Value", resourceCulture);
            }
        }
        
        internal static string ValueToRecord {
            get {
                return ResourceManager.GetString("ValueToRecord", resourceCulture);
            }
        }
    }
}
