using System;
using System.Reflection;
using System.Resources;
using System.Globalization;
using System.ComponentModel;
using System.Windows;

namespace C1.Silverlight.Resources {
	using System.Diagnostics;
	using System.Windows;
	   
	using System.Resources;
	using System.CodeDom.Compiler;
	using System.Globalization ;
	

    
	[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0"), DebuggerNonUserCode]
    public class C1_Silverlight {
        
        private static ResourceManager resourceMan;
        
        private static CultureInfo resourceCulture;
        
        public C1_Silverlight() {
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static ResourceManager ResourceManager {
            get {
                if (ReferenceEquals(resourceMan, null)) {
                    Assembly assem = Assembly.GetExecutingAssembly();                  
                    ResourceManager temp =GetLocalizedResourceManager(assem);
                    if (temp == null) {
                        temp = new ResourceManager("C1.Silverlight.Resources.C1.Silverlight", typeof(C1_Silverlight).Assembly);
                    }
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        private static ResourceManager GetLocalizedResourceManager(Assembly ctlAsm)
        {
            if (Application.Current != null)
            {
                Assembly entryAssm = Application.Current.GetType().Assembly;
                string locName = string.Format("{0}.Resources.{1}", Application.Current.GetType().Namespace, ctlAsm.FullName.Split(',')[0]);            
                ResourceManager res = new ResourceManager(locName, entryAssm);
                if (res != null)
                {
                    try
                    {
                        CultureInfo currentUiCulture = CultureInfo.CurrentUICulture;
                        ResourceSet resSet = res.GetResourceSet(currentUiCulture, true, true);
                        if (resSet != null) return res;
                    }
                    //do nothing since the call to GetResourceSet may
                    //invoke a exception to invoke as the resource wasn't found
                    //for a different culture.
                    catch { }
                }
            }
            return null;
        }    
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        public static string Close {
            get {
                return ResourceManager.GetString("Close", resourceCulture);
            }
        }

        public static string CloseGlobal
        {
            get {
                return ResourceManager.GetString("CloseGlobal", resourceCulture);
            }
        }

        public static string Menu {
            get {
                return ResourceManager.GetString("Menu", resourceCulture);
            }
        }
        
        public static string Next {
            get {
                return ResourceManager.GetString("Next", resourceCulture);
            }
        }
        
        public static string No {
            get {
                return ResourceManager.GetString("No", resourceCulture);
            }
        }
        
        public static string OK {
            get {
                return ResourceManager.GetString("OK", resourceCulture);
            }
        }

        public static string Previous {
            get {
                return ResourceManager.GetString("Previous", resourceCulture);
            }
        }
        
        public static string Yes {
            get {
                return ResourceManager.GetString("Yes", resourceCulture);
            }
        }
    }
}
