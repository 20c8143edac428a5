namespace CynoRel.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("CynoRel.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to namespace CynoRel.Script
        ///{
        ///    
        ///    /// &lt;summary&gt;
        ///    /// 
        ///    /// &lt;/summary&gt;
        ///    public interface IViewModel
        ///    {
        ///    }
        ///
        ///    /// &lt;summary&gt;
        ///    /// 
        ///    /// &lt;/summary&gt;
        ///    public class DemoViewModel : IViewModel
        ///    {
        ///        public DemoViewModel()
        ///        {
        ///            Parms = (new List&lt;string&gt; { &quot;Test One  [5 Chars]&quot;, &quot;Test Two Test Two [15 Chars]&quot; }).ToArray();
        ///        }
        ///        
        ///        /// &lt;summary&gt;
        ///        /// 
        ///        /// &lt;/summary&gt;
        ///        public string[] Parms { get; private set; }
        ///    }
        ///
        ///    
        ///    /// &lt;summary&gt;
        ///    /// 
        ///    /// &lt;/summary&gt;
        ///    public interface [rest of string was truncated]&quot;;.
        /// </summary>
        internal static string DemoScriptModel {
            get {
                return ResourceManager.GetString("DemoScriptModel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap lightningBolt_16xLG {
            get {
                object obj = ResourceManager.GetObject("lightningBolt_16xLG", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to using DatabaseInterface;
        ///using System;
        ///using System.Collections.Generic;
        ///using System.Collections.ObjectModel;
        ///using System.Linq;
        ///
        ///
        ///namespace CynoRel.Script
        ///{
        ///    public interface IViewModel 
        ///    {
        ///    }
        ///
        ///    public class DemoViewModel : IViewModel
        ///    {
        ///        public  DemoViewModel ()
        ///        {
        ///            Parms = new List&lt;string&gt;()
        ///            {
        ///                &quot;Test One  [5 Chars]&quot;,
        ///                &quot;Test Two Test Two [15 Chars]&quot;
        ///            }.ToArray();
        ///        }
        ///        
        ///        /// &lt;summary&gt;
        ///        /// 
        ///        /// &lt;/summary&gt;
        ///        public string[] Parms { get; private set; }
        ///    }
        ///
        ///    
		//[rest of string was truncated]&quot;;.
        /// </summary>
        internal static string TableInterface {
            get {
                return ResourceManager.GetString("TableInterface", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap WindowsService_32x {
            get {
                object obj = ResourceManager.GetObject("WindowsService_32x", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &lt;Window x:Class=&quot;AppDemo.Script.WPFViewModel&quot;
        ///        xmlns=&quot;http://schemas.microsoft.com/winfx/2006/xaml/presentation&quot;
        ///        xmlns:x=&quot;http://schemas.microsoft.com/winfx/2006/xaml&quot;
        ///        Title=&quot;MainWindow&quot; Height=&quot;450&quot; Width=&quot;800&quot; Background=&quot;Yellow&quot; WindowStartupLocation=&quot;CenterScreen&quot; WindowStyle=&quot;None&quot;&gt;
        ///    &lt;Window.Style&gt;
        ///        &lt;Style TargetType=&quot;Window&quot;&gt;
        ///            &lt;Style.Triggers&gt;
        ///                &lt;EventTrigger RoutedEvent=&quot;Window.SizeChanged&quot;&gt;
        ///                    &lt;BeginStoryboard&gt;
        ///                        &lt;Storyboard&gt;
        ///                            &lt;DoubleAnimation From=&quot;0&quot; To=&quot;1&quot; Duration=&quot;0:0:2&quot; BeginTime=&quot;0:0:1&quot; Stroyboard.TargetProperty=&quot;Window.Opacity&quot; /&gt;
        ///                 [rest of string was truncated]&quot;;.
        /// </summary>
        internal static string WPFDemoScriptModel {
            get {
                return ResourceManager.GetString("WPFDemoScriptModel", resourceCulture);
            }
        }
    }
}
