namespace PELDEBEX.Client.Dashboard.Properties;

using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;


[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
[DebuggerNonUserCode]
internal class Resources
{

    private static System.Resources.ResourceManager resourceMan;

    private static System.Globalization.CultureInfo resourceCulture;

    internal Resources()
    {
    }


    [EditorBrowsable(EditorBrowsableState.Advanced)]
    internal static System.Resources.ResourceManager ResourceManager
    {
        get
        {
            if ((ReferenceEquals(resourceMan, null)))
            {
                System.Resources.ResourceManager temp = new System.Resources.ResourceManager("PELDEBEX.Client.Dashboard.Properties.Resources", typeof(Resources).Assembly);
                resourceMan = temp;
            }
            return resourceMan;
        }
    }

    [EditorBrowsable(EditorBrowsableState.Advanced)]
    internal static System.Globalization.CultureInfo Culture
    {
        get
        {
            return resourceCulture;
        }
        set
        {
            resourceCulture = value;
        }
    }


    internal static System.Drawing.Bitmap delete
    {
        get
        {
            object obj = ResourceManager.GetObject("delete", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }

    internal static System.Drawing.Bitmap edit
    {
        get
        {
            object obj = ResourceManager.GetObject("edit", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }
}
