namespace CardLogonCommercial.Properties {

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources() {
        }

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("CardLogonCommercial.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static global::System.Drawing.Bitmap Static {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("Static", resourceCulture)));
            }
        }

        internal static global::System.Drawing.Bitmap win {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("win", resourceCulture)));
            }
        }

        internal static global::System.Drawing.Bitmap IMC1 {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("IMC1", resourceCulture)));
            }
        }

        internal static global::System.Drawing.Bitmap user2 {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("user2", resourceCulture)));
            }
        }

        internal static global::System.Drawing.Bitmap Search {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("Search", resourceCulture)));
            }
        }

        internal static global::System.Drawing.Bitmap logo {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("logo", resourceCulture)));
            }
        }

        internal static global::System.Drawing.Bitmap IMC2 {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("IMC2", resourceCulture)));
            }
        }

        internal static global::System.Drawing.Bitmap IMD1 {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("IMD1", resourceCulture)));
            }
        }

        internal static global::System.Drawing.Bitmap Card {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("Card", resourceCulture)));
            }
        }

        internal static global::System.Drawing.Bitmap zenletec121_75 {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("zenletec121_75", resourceCulture)));
            }
        }
    }
}
