namespace Belvevik.OnPremises.EContador.Infra.Data.EContadorApi.Resource {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class ResourceEContadorApi {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ResourceEContadorApi() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Belvevik.OnPremises.EContador.Infra.Data.EContadorApi.Resource.ResourceEContadorApi", typeof(ResourceEContadorApi).Assembly);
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
        
        public static string EmpresaNaoEncontrada {
            get {
                return ResourceManager.GetString("EmpresaNaoEncontrada", resourceCulture);
            }
        }
        
        public static string MessageInvalidTenantToken {
            get {
                return ResourceManager.GetString("MessageInvalidTenantToken", resourceCulture);
            }
        }
        
        public static string MessageRetornoApi {
            get {
                return ResourceManager.GetString("MessageRetornoApi", resourceCulture);
            }
        }
    }
}
