using System;
using System.IO;
using System.Net;
using System.Xml;

namespace Synozo.ScriptureEditor
{
    /// <summary>
    /// For XSLT processing. When an XSLT document contains an import element, the
    /// XML engine calls this code to get an XmlReader to read the contents. 
    /// </summary>
    class ScriptureViewXmlResolver : XmlResolver
    {
        /// <summary>
        /// May be null, in which case every request goes to the standard resolver.
        /// </summary>
        ScriptureViewSource scriptureViewSource;
        XmlUrlResolver xmlUrlResolver;

        /// <summary>
        /// Constructor 
        /// </summary>
        public ScriptureViewXmlResolver(ScriptureViewSource scriptureViewSource)
        {
            this.scriptureViewSource = scriptureViewSource;
            xmlUrlResolver = new XmlUrlResolver();
        }
    
        // Dummy property required by the XmlResolver base class.
        public override System.Net.ICredentials Credentials
        {
          set { }
        }
    

        public override object GetEntity(Uri absoluteUri, string role, Type ofObjectToReturn) 
        {
            // If this is a local XSLT file, we use the special xslt loader to load the file
            if (scriptureViewSource != null && absoluteUri.Scheme == "view")
            {
                string xsltModule = scriptureViewSource.LoadFile(absoluteUri.LocalPath);
                // A module that cannot be loaded yields null to the XSLT engine.
                if (xsltModule == null)
                    return null;
                // The base URI is passed so relative imports inside the module resolve against it.
                return XmlReader.Create(new StringReader(xsltModule), null, absoluteUri.AbsoluteUri);
            }

            // Otherwise, we pass along the request to the standard XmlUrlResolver
            try
            {
                return xmlUrlResolver.GetEntity(absoluteUri, role, ofObjectToReturn);
            }
            catch (Exception)
            {
                // Any failure to fetch returns an empty document instead of throwing, so rendering
                // carries on.
                return XmlReader.Create(new StringReader("<empty />"));
            }
        }
    }
}
