/*
 * Supplies the text shown in an about dialog and its OK button closes it. Most values are read by
 * reflection from the executing assembly's attributes. When an attribute value is an empty string,
 * the value comes instead from an XML document, queried by XPath. That document belongs to an
 * XmlDataProvider resource keyed "aboutProvider". It is looked up on first use and cached in
 * xmlDoc. On load, the window's DataContext is the shared language manager, not the window itself.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Data;
using System.Xml;

namespace ZenveRex
{
	/// <summary>
	/// Interaction logic for ApplicationInfoWindow
	/// </summary>
	public partial class ApplicationInfoWindow : System.Windows.Window
	{
        private const string propertyNameTitle   = "ChartTitle";
        private const string propertyNameDescription = "Description";
        private const string propertyNameProduct = "Product";
        private const string propertyNameCopyright = "Copyright";
        private const string propertyNameCompany = "Company";

        private const string xPathRoot = "ApplicationInfo/";
        private const string xPathTitle = "ApplicationInfo/ChartTitle";
        private const string xPathVersion = "ApplicationInfo/Version";
        private const string xPathDescription = "ApplicationInfo/Description";
        private const string xPathProduct = "ApplicationInfo/Product";
        private const string xPathCopyright = "ApplicationInfo/Copyright";
        private const string xPathCompany = "ApplicationInfo/Company";
        private const string xPathLink = "ApplicationInfo/Link";
        private const string xPathLinkUri = "ApplicationInfo/Link/@Uri";

        /// <summary>
        /// Cache for ResourceXmlDocument; it stays null until the "aboutProvider" resource yields a
        /// document, so the lookup repeats on every access until then.
        /// </summary>
        private XmlDocument xmlDoc = null;
        #region Constructor

        public ApplicationInfoWindow()
        {
            InitializeComponent();
        }

        #endregion
				

        #region Public Properties
        /// <summary>
        /// Gets the application's product title.
        /// </summary>
        public string ProductTitle
        {
            get {

                string result = CalculatePropertyValue<AssemblyTitleAttribute>(propertyNameTitle, xPathTitle);

                // We need to use another technique to get to the app's product name, because it can be overriden in the .csproj file.
                if (String.IsNullOrEmpty(result))
                {
                    result = Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().CodeBase);
                }

                return ProgramInfo.AssemblyTitle;
            }      
        }

        /// <summary>
        /// Gets the application's full version.
        /// </summary>
        public string Version
        {
            get
            {
                string result = string.Empty;
                Version assemblyVersion = Assembly.GetExecutingAssembly().GetName().Version;
                if (assemblyVersion != null)
                {
                    result = assemblyVersion.ToString();
                }
                else
                {
                    result = GetLogicalResourceString(xPathVersion);
                }

                return result;
            }
        }

		/// <summary>
		/// Gets the application's description.
		/// </summary>
		public string Description
        {
            get { return this.CalculatePropertyValue<AssemblyDescriptionAttribute>(propertyNameDescription, xPathDescription); }
		}

		/// <summary>
		/// Gets the application's product.
		/// </summary>
		public string Product
        {
            get { return this.CalculatePropertyValue<AssemblyProductAttribute>(propertyNameProduct, xPathProduct); }
		}

		/// <summary>
		/// Gets the application's copyright.
		/// </summary>
		public string Copyright
        {
            get { return this.CalculatePropertyValue<AssemblyCopyrightAttribute>(propertyNameCopyright, xPathCopyright); }
		}

		/// <summary>
		/// Gets the application's company.
		/// </summary>
		public string Company
        {
            get { return this.CalculatePropertyValue<AssemblyCompanyAttribute>(propertyNameCompany, xPathCompany); }
		}
		
		public string LinkText
		{
			// Text of the Link element, including the text of any child elements, or an empty
			// string when the element or the document is missing.
			get { return GetLogicalResourceString(xPathLink); }
		}
		
		public string LinkUri
		{
			// The trailing @Uri selects an attribute, so GetLogicalResourceString returns that
			// attribute's Value rather than element text.
			get { return GetLogicalResourceString(xPathLinkUri); }
		}
		#endregion
        
		#region Event Handlers

		private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
		{
			// Bindings in this window resolve against the language manager, so window properties
			// are reached only by bindings that set their own source.
			this.DataContext = MainWindow.MainLanguageManager;
		}
		
        private void Button_OK_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Close();
        }

		#endregion
   
        #region Control Helpers


        /// <summary>
        /// Takes the first attribute of type T declared on the executing assembly (inherited ones
        /// are ignored). It then reads the public instance property named propertyName from it by
        /// reflection. If no attribute or no such property exists, result stays empty and the XML
        /// fallback runs.
        /// </summary>
        private string CalculatePropertyValue<T>(string propertyName, string xpathQuery)
        {
            string result = string.Empty;

            object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(T), false);
            if (attributes.Length > 0)
            {
                T attribute = (T)attributes[0];

                PropertyInfo pi = attribute.GetType().GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance);

                if (pi != null)
                {
                    // The "as string" cast yields null for a null or non-string property value.
                    result = pi.GetValue(attributes[0], null) as string;
                }
            }

            // Only an exact empty string triggers the fallback; a null read above is returned as
            // null.
            if (result == string.Empty)
            {
                // Assume this to mean that the required element was not found.
                result = GetLogicalResourceString(xpathQuery);
            }

            return result;
        }
        #endregion

        #region Resource Helpers

        /// <summary>
        /// Gets the XML document containing the element information.
        /// </summary>
        /// <value>The XML document containing the element information.</value>
        protected virtual XmlDocument ResourceXmlDocument
        {
            get
            {
                if (xmlDoc == null)
                {
                    // TryFindResource searches this window and its ancestors' resources and
                    // returns null instead of throwing when the key is absent.
                    XmlDataProvider provider = this.TryFindResource("aboutProvider") as XmlDataProvider;

                    if (provider != null)
                    {
                        xmlDoc = provider.Document;
                    }
                }

                return xmlDoc;
            }
        }

        protected virtual string GetLogicalResourceString(string xpathQuery)
        {
            string result = string.Empty;

            XmlDocument doc = this.ResourceXmlDocument;

            if (doc != null)
            {
                // The query runs from the document root, so paths must start at the
                // ApplicationInfo element.
                XmlNode node = doc.SelectSingleNode(xpathQuery);

                if (node != null)
                {
                    // Attributes report their value directly; elements report InnerText, the
                    // concatenated text of all descendant nodes.
                    if (node is XmlAttribute)
                    {
                        result = node.Value;
                    }
                    else
                    {
                        result = node.InnerText;
                    }
                }
            }

            return result;
        }
        #endregion Resource Helpers
    }
}
