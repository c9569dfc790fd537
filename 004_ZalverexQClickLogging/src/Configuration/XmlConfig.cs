using System;
using System.Xml;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Security.Cryptography;
using Zalverex.QClick.Common;
using Zalverex.QClick.Common.DataType;
using Zalverex.QClick.Common.Cryptography;
using Zalverex.QClick.Common.Cryptography.Symmetric;

namespace Zalverex.QClick.Logging.Configuration
{
    /// <summary>
    /// Manages Xml configuration files.
    /// </summary>
    public class XmlConfig : IDisposable
    {
        /// <summary>
        /// Create a configuration object without any underlying XML document.
        /// </summary>
        public XmlConfig()
        {
            // Starts with no file: m_sConfigFile is null, so LoadConfig builds an in-memory
            // document with an empty "configuration" root. LoadCryptoProviders is then called
            // directly, because LoadConfig loads keys only when it reads an existing file.
            LoadConfig();
            LoadCryptoProviders();
        }

        /// <summary>
        /// Create a configuration object and load the configuration from the specified file.
        /// If the file does not exist, a new file will be created when the configuration is saved.
        /// </summary>
        /// <param name="sConfigFile">The configuration file to load the initial configuration</param>
        public XmlConfig( string sConfigFile )
        {
            // The path is lower-cased before it is mapped or stored. ConfigFile and
            // GetConfigurationReference therefore return the lower-cased form, which can point at
            // a different file on a case-sensitive file system.
            sConfigFile = sConfigFile.ToLower();
            // Inside an ASP.NET request the path is resolved through Server.MapPath, so a virtual
            // path such as "~/app.config" becomes a physical path. Outside a request it is used as
            // given, relative to the process's current directory.
            if ( HttpContext.Current != null )
            {
                m_sConfigFile = HttpContext.Current.Server.MapPath( sConfigFile );
            }
            else
            {
                m_sConfigFile = sConfigFile;
            }

            // No LoadCryptoProviders call is needed here, because LoadConfig loads the keys when
            // the file exists. A missing file is created empty and has no keys to load.
            LoadConfig();
        }

        /// <summary>
        /// Create a configuration object from an XML document
        /// </summary>
        /// <param name="doc">The XML document that contains the configuration</param>
        public XmlConfig( XmlDocument doc )
        {
            // The document is used as is and is not copied, so edits through this object change
            // the caller's document. m_sConfigFile stays null, so Save() without a file name has
            // no target.
            m_root = doc.DocumentElement;
            LoadCryptoProviders();
        }

        /// <summary>
        /// Create a configuration object from an XML element
        /// </summary>
        /// <param name="elem">The XML element that contains the configuration</param>
        public XmlConfig( XmlElement elem )
        {
            // The element may lie anywhere in a document. Relative XPaths are evaluated from this
            // element, but "//..." searches, including the crypto key lookup, still scan the whole
            // owner document.
            m_root = elem;
            LoadCryptoProviders();
        }

        /// <summary>
        /// Create a configuration object that loads the configuration from the
        /// specified file. If the file does not exist, a new file will be created when the
        /// configuration is saved.
        /// The object will monitor the file for changes and automatically reload the configuration file
        /// if contents changes.
        /// The ConfigurationChanged event will be raised when the file changes.
        /// </summary>
        /// <param name="sConfigFile">The configuration file to load the initial configuration</param>
        /// <param name="bWatchForChanges">True to watch the configuration file for changes</param>
        public XmlConfig( string sConfigFile, bool bWatchForChanges )
        {
            // This repeats the path handling of the single-argument constructor. The watcher is
            // started only after the first load, so the initial read does not raise
            // ConfigurationChanged.
            sConfigFile = sConfigFile.ToLower();
            if ( HttpContext.Current != null )
            {
                m_sConfigFile = HttpContext.Current.Server.MapPath( sConfigFile );
            }
            else
            {
                m_sConfigFile = sConfigFile;
            }

            LoadConfig();

            // With no existing file, LoadConfig has already written an empty one, so the watcher
            // always has a file to watch.
            if ( bWatchForChanges )
                StartWatcher();
        }

        /// <summary>
        /// Builds an element for cobj through the current ConfigFactory and appends it under the
        /// element at sXpath. Unlike the other Add methods, this one takes no lock.
        /// </summary>
        public XmlElement AddConfigObject( string sXpath, IWritableConfigurationObject cobj, string sName )
        {
            XmlNode node = GetNode( sXpath );

            // A missing node also fails here, because null is not an XmlElement. The message then
            // names the path, not the absence.
            if ( node is XmlElement == false )
                throw new ArgumentException( "The node specified by XPath experession must be an XML element", sXpath );

            XmlElement parent = node as XmlElement;

            // Create the new configuration element
            XmlElement elem = m_configfact.CreateConfigurationObjectElement( cobj, sName );

            // Add the new configuration element to the parent
            XmlDocument doc = m_root.SelectSingleNode( "/" ) as XmlDocument;

            // The factory may create the element in a different document, so it is imported, with
            // all its children, into this document before it is appended. The imported copy is
            // returned, not the factory's element.
            return parent.AppendChild( doc.ImportNode( elem, true ) ) as XmlElement;
        }

        /// <summary>
        /// Add a name-value pair as a child of the specified element
        /// </summary>
        /// <param name="sXpathParent">The xpath for the parent element</param>
        /// <param name="pair">The name-value to add</param>
        /// <returns>The added XmlElement</returns>
        public XmlElement AddNameValuePair( string sXpathParent, NameValuePair pair )
        {
            // The pair is stored unencrypted under the element name "pair", with its name in the
            // id attribute.
            return AddNameValuePair( sXpathParent, pair.Name, pair.Value );
        }

        /// <summary>
        /// Add a name-value pair as a child of the specified element
        /// </summary>
        /// <param name="sXpathParent">The xpath for the parent element</param>
        /// <param name="pair">The name-value to add</param>
        /// <param name="sCryptoReferenceName">The decyption scheme reference name. Null to remove crypto_key_ref attribute, in case it was prevously set.</param>
        public XmlElement AddNameValuePair( string sXpathParent, NameValuePair pair, string sCryptoReferenceName )
        {
            // Here null means no encryption: AddStringElementWithId adds crypto_key_ref only when
            // the reference name is non-null.
            return AddNameValuePair( sXpathParent, pair, "pair", sCryptoReferenceName );
        }

        /// <summary>
        /// Add a name-value pair as a child of the specified element
        /// </summary>
        /// <param name="sXpathParent">The xpath for the parent element</param>
        /// <param name="sParameterName">The name of the pair</param>
        /// <param name="sValue">The value of the pair</param>
        /// <returns>The added XmlElement</returns>
        public XmlElement AddNameValuePair( string sXpathParent, string sParameterName, string sValue )
        {
            // Argument order differs from the target method: the value comes before the name, and
            // the name becomes the id attribute.
            return AddStringElementWithId( sXpathParent, "pair", sValue, sParameterName );
        }

        /// <summary>
        /// Add a name-value pair as a child of the specified element
        /// </summary>
        /// <param name="sXpathParent">The xpath for the parent element</param>
        /// <param name="pair">The name-value to add</param>
        /// <param name="sPairElementName">The name for the name-value pair element</param>
        /// <param name="sCryptoReferenceName">The decyption scheme reference name. Null to remove crypto_key_ref attribute, in case it was prevously set.</param>
        public XmlElement AddNameValuePair( string sXpathParent, NameValuePair pair, string sPairElementName, string sCryptoReferenceName )
        {
            return AddNameValuePair( sXpathParent, sPairElementName, pair.Name, pair.Value, sCryptoReferenceName );
        }

        /// <summary>
        /// Add a name-value pair as a child of the specified element
        /// </summary>
        /// <param name="sXpathParent">The xpath for the parent element</param>
        /// <param name="sPairElementName">The name for the name-value pair element</param>
        /// <param name="sParameterName">The name of the pair</param>
        /// <param name="sValue">The value of the pair</param>
        /// <returns>The added XmlElement</returns>
        public XmlElement AddNameValuePair( string sXpathParent, string sPairElementName, string sParameterName, string sValue )
        {
            return AddStringElementWithId( sXpathParent, sPairElementName, sValue, sParameterName );
        }

        /// <summary>
        /// Add a name-value pair as a child of the specified element
        /// </summary>
        /// <param name="sXpathParent">The xpath for the parent element</param>
        /// <param name="sPairElementName">The name for the name-value pair element</param>
        /// <param name="sParameterName">The name of the pair</param>
        /// <param name="sValue">The value of the pair</param>
        /// <param name="sCryptoReferenceName">The decyption scheme reference name. Null to remove crypto_key_ref attribute, in case it was prevously set.</param>
        public XmlElement AddNameValuePair( string sXpathParent, string sPairElementName, string sParameterName, string sValue, string sCryptoReferenceName )
        {
            // A non-null sCryptoReferenceName encrypts the value and must be an id loaded from
            // //crypto_keys/key.
            return AddStringElementWithId( sXpathParent, sPairElementName, sValue, sCryptoReferenceName, sParameterName );
        }

        /// <summary>
        /// Add a new array of string with the specified values
        /// </summary>
        /// <param name="sXpathParent">The parent element</param>
        /// <param name="sArrayName">The name for the array element</param>
        /// <param name="values">The string values to add</param>
        public void AddStringArray( string sXpathParent, string sArrayName, string[] values )
        {
            AddStringArray( sXpathParent, sArrayName, values, null );
        }

        /// <summary>
        /// Add a new array of string with the specified values
        /// </summary>
        /// <param name="sXpathParent">The parent element</param>
        /// <param name="sArrayName">The name for the array element</param>
        /// <param name="values">The string values to add</param>
        /// <param name="sCryptoReferenceName">The encryption scheme reference name. Null to remove crypto_key_ref attribute, in case it was prevously set.</param>
        public void AddStringArray( string sXpathParent, string sArrayName, string[] values, string sCryptoReferenceName )
        {
            // Each item goes into its own "value" child element, which matches the default element
            // name of SetStringArray.
            AddStringArray( sXpathParent, sArrayName, "value", values, sCryptoReferenceName );
        }

        /// <summary>
        /// Add a new array of string with the specified values
        /// </summary>
        /// <param name="sXpathParent">The parent element</param>
        /// <param name="sArrayName">The name for the array XML element</param>
        /// <param name="sValueName">The name for each string value element</param>
        /// <param name="values">The string values to add. Each string sets the value for each value XML element.</param>
        public void AddStringArray( string sXpathParent, string sArrayName, string sValueName, string[] values, string sCryptoReferenceName )
        {
            // Appends a new array element every time and never replaces an existing one with the
            // same name, so calling this twice leaves two arrays.
            lock ( m_syncroot )
            {
                // Both a missing node and a non-element node, such as an attribute, produce this
                // ArgumentException.
                XmlElement parent = GetNode( sXpathParent ) as XmlElement;
                if ( parent == null )
                    throw new ArgumentException( "The XML Element not found", sXpathParent );

                // Selecting "/" from the root returns the owner document, which creates new nodes.
                // This relies on m_root belonging to an XmlDocument.
                XmlDocument doc = m_root.SelectSingleNode( "/" ) as XmlDocument;

                XmlElement array = doc.CreateElement( sArrayName );
                // The array is attached before its values are added. If encryption of an item
                // throws, the array stays in the tree partly filled.
                parent.AppendChild( array );

                // The attribute goes on the array element and on every value element.
                // GetStringValue decrypts per element, so each value needs its own crypto_key_ref.
                Cryptographer crypto = null;
                if ( sCryptoReferenceName != null ) // Encrypt the value 
                {
                    array.SetAttribute( tag.crypto_key_ref, sCryptoReferenceName );
                    // The Hashtable lookup returns null for an unknown reference name. What
                    // Cryptographer does with a null provider depends on that class.
                    crypto = new Cryptographer( ( ICryptoProvider ) m_CryptoProviders[ sCryptoReferenceName ] );
                }

                // A null values array throws NullReferenceException after the empty array element
                // has already been appended.
                foreach ( string eachValue in values )
                {
                    XmlElement valueelem = doc.CreateElement( sValueName );
                    array.AppendChild( valueelem );
                    if ( crypto != null ) // Encrypt the value 
                    {
                        valueelem.SetAttribute( tag.crypto_key_ref, sCryptoReferenceName );
                        // Encrypted text is Base64. CData escapes it only when it contains '/',
                        // because that character is in xml_illegal_chars.
                        valueelem.AppendChild( CData( crypto.EncryptToBase64Text( eachValue ) ) );
                    }
                    else
                    {
                        valueelem.AppendChild( CData( eachValue ) );
                    }                        
                }
            }
        }

        /// <summary>
        /// Add a new XML attribute to the specified XML element
        /// </summary>
        /// <param name="sXpath">The XPath for the XML element</param>
        /// <param name="sName">The name attribute</param>
        /// <param name="sValue">The value of the attribute</param>
        public void AddStringAttribute( string sXpath, string sName, string sValue )
        {
            // Sets or overwrites the attribute; an existing attribute with the same name is
            // replaced, not duplicated.
            lock ( m_syncroot )
            {
                XmlNode node = GetNode( sXpath );
                if ( node == null )
                    throw new ArgumentException( "The node with the XPath: " + sXpath + " not found" );
            
                if ( node is XmlElement == false )
                    throw new Exception( String.Format( "The node with the XPath: {0} must be an XML Element to add another node to it", sXpath ) );
            
                (node as XmlElement).SetAttribute( sName, sValue );
            }
        }

        /// <summary>
        /// Adds an unencrypted element with no id.
        /// </summary>
        public XmlElement AddStringElement( string sXpath, string sName, string sValue )
        {
            return AddStringElement(sXpath, sName, sValue, null);
        }

        /// <summary>
        /// Create a new string element at the specified location
        /// </summary>
        /// <param name="sXpath">The XPath at which to add the new string element</param>
        /// <param name="sName">The element name</param>
        /// <param name="sValue">The element value (string). If CData tags are needed, add then around the string.</param>
        public XmlElement AddStringElement( string sXpath, string sName, string sValue, string sCryptoReferenceName )
        {
            // A null sCryptoReferenceName stores the value as plain text with no crypto_key_ref
            // attribute.
            return AddStringElementWithId( sXpath, sName, sValue, sCryptoReferenceName, null );
        }
 
        /// <summary>
        /// Add a list of string elements with the same name at the specified XPath
        /// </summary>
        /// <param name="sXpathParent">The XPath at which to add the string elements</param>
        /// <param name="sName">The element name for all of the string elements</param>
        /// <param name="values">The array of values for each of the string elements</param>
        public void AddStringElements( string sXpathParent, string sName, string[] values )
        {
            // Each call takes the lock separately, so another thread can interleave its own
            // additions between items. If one item fails, the earlier ones stay added.
            foreach ( string eachValue in values )
            {
                AddStringElement( sXpathParent, sName, eachValue );
            }
        }

        /// <summary>
        /// Add a list of encrypted string elements with the same name at the specified XPath
        /// </summary>
        /// <param name="sXpathParent">The XPath at which to add the string elements</param>
        /// <param name="sName">The element name for all of the string elements</param>
        /// <param name="values">The array of values for each of the string elements</param>
        public void AddStringElements( string sXpathParent, string sName, string[] values, string sCryptoReferenceName )
        {
            foreach ( string eachValue in values )
            {
                AddStringElement( sXpathParent, sName, eachValue, sCryptoReferenceName );
            }
        }

        /// <summary>
        /// Same as the encrypted overload with no encryption: the value is stored as plain text.
        /// </summary>
        public XmlElement AddStringElementWithId( string sXpath, string sName, string sValue, string sId )
        {
            return AddStringElementWithId( sXpath, sName, sValue, null, sId );
        }

        /// <summary>
        /// Add a string element at the specified XPath and encrypt the value with the specified id.
        /// </summary>
        /// <param name="sXpath">The XPath at which to add the element</param>
        /// <param name="sName">The element name</param>
        /// <param name="sValue">The element value (string). CData elements will be added automatically.</param>
        /// <param name="sCryptoReferenceName">The encryption algorithm ID in the configuration file section //crypto_keys/key</param>
        /// <param name="sId">The ID for the added element</param>
        public XmlElement AddStringElementWithId( string sXpath, string sName, string sValue, string sCryptoReferenceName, string sId )
        {
            // Encrypts first, then wraps the value in CData, appends the element and sets the
            // attributes. Every new element goes to the end of the parent's children.
            lock ( m_syncroot )
            {
                XmlNode node = GetNode( sXpath );
                if ( node == null )
                    throw new Exception( String.Format( "The node with the XPath: {0} not found" , sXpath ) );
                if ( node is XmlElement == false )
                    throw new Exception( String.Format( "The node with the XPath: {0} must be an XML Element to add another node to it", sXpath ) );
            
                if ( sCryptoReferenceName != null )
                {
                    // Throws or fails here before anything is appended, so a bad reference name
                    // leaves the tree unchanged.
                    Cryptographer crypto = new Cryptographer( ( ICryptoProvider ) m_CryptoProviders[ sCryptoReferenceName ] );
                    sValue = crypto.EncryptToBase64Text( sValue );
                }

                XmlDocument doc = m_root.SelectSingleNode( "/" ) as XmlDocument;
                XmlElement valueelem = doc.CreateElement( sName );
                // CData(sValue) calls IndexOfAny on the value, so a null value throws
                // NullReferenceException.
                valueelem.AppendChild( CData( sValue ) );
                (node as XmlElement).AppendChild( valueelem );
                
                // The attribute is what lets GetStringValue and GetXmlValue decrypt later. Without
                // it the Base64 ciphertext would be read back as the value.
                if ( sCryptoReferenceName != null ) 
                    valueelem.SetAttribute( tag.crypto_key_ref, sCryptoReferenceName );

                if ( sId != null ) 
                    valueelem.SetAttribute( tag.id, sId );

                return valueelem;
            }
        }
 
        /// <summary>
        /// Returns a text node, or a CDATA section when the value contains any of
        /// xml_illegal_chars. For example, "a&lt;b" becomes a CDATA section and "abc" becomes a
        /// plain text node.
        /// </summary>
        public XmlNode CData( string sValue )
        {
            return CData( sValue, true );
        }

        /// <summary>
        /// bOptional=false always produces a CDATA section. Either kind of node belongs to this
        /// configuration's document and must be appended there.
        /// </summary>
        public XmlNode CData( string sValue, bool bOptional )
        {
            if ( bOptional )
            {
                // A value containing "]]>" also contains '>', so it is wrapped in CDATA.
                // CreateCDataSection does not split that sequence, so saving such a value can fail
                // or produce broken XML.
                if ( sValue.IndexOfAny( xml_illegal_chars ) >= 0 )
                {
                    return ( m_root.SelectSingleNode( "/" ) as XmlDocument ).CreateCDataSection( sValue );
                }
                else
                    return ( m_root.SelectSingleNode( "/" ) as XmlDocument ).CreateTextNode( sValue );
            }
            else
                return ( m_root.SelectSingleNode( "/" ) as XmlDocument ).CreateCDataSection( sValue );
        }

        /// <summary>
        /// Static string counterpart of CData for building raw XML text. It uses the same character
        /// test.
        /// </summary>
        public static string CDataXml( string sValue )
        {
            return CDataXml( sValue, true );
        }

        public static string CDataXml( string sValue, bool bOptional )
        {
            if ( bOptional )
            {
                // Example: "x&y" becomes "<![CDATA[x&y]]>", while "xy" is returned unchanged. Text
                // without those characters is not escaped at all.
                if ( sValue.IndexOfAny( xml_illegal_chars ) >= 0 )
                    return "<![CDATA[" + sValue + "]]>";
                else
                    return sValue;
            }
            else
            {
                return "<![CDATA[" + sValue + "]]>";
            }
        }

        /// <summary>
        /// Delete the specified node and detach it from the configuration
        /// </summary>
        /// <param name="sXpath">The xpath for the node to delete</param>
        public void Delete( string sXpath )
        {
            // Unlike DeleteNode, this also removes attributes, which must be taken off the owner
            // element's Attributes collection.
            lock ( m_syncroot )
            {
                XmlNode node = GetNode( sXpath );
                if ( node == null )
                    throw new Exception( String.Format( "The node with the XPath: {0} not found", sXpath ) );
            
                // An attribute has no ParentNode, which is null for it, so the owner element is
                // needed. The node is tested as an attribute before parent is used.
                XmlNode parent = node.ParentNode;
                if ( node is XmlAttribute )
                {
                    ((XmlAttribute) node).OwnerElement.Attributes.Remove( (XmlAttribute) node );
                    return;
                }

                // Removing the document element also has a null-safe parent: the document. The
                // configuration then loses its root, while m_root still refers to the detached
                // element.
                parent.RemoveChild( node );
            }
        }

        /// <summary>
        /// Delete the specified node
        /// </summary>
        /// <param name="sXpath">The xpath for the node to delete</param>
        public void DeleteNode( string sXpath )
        {
            // Only child nodes can be removed this way. An XPath that selects an attribute throws,
            // because an attribute's ParentNode is null.
            lock ( m_syncroot )
            {
                XmlNode remove_node = m_root.SelectSingleNode( sXpath );
                if ( remove_node == null )
                    throw new ArgumentException( "XML node with the specified XPath not found", sXpath );

                remove_node.ParentNode.RemoveChild( remove_node );
            }
        }

        /// <summary>
        /// Delete the specified node
        /// </summary>
        /// <param name="sXpath">The xpath for the node to delete</param>
        /// <param name="bThrowIfMissing">True to throw an exception if the node does not exist</param>
        public void DeleteNode( string sXpath, bool bThrowIfMissing )
        {
            lock ( m_syncroot )
            {
                XmlNode remove_node = m_root.SelectSingleNode( sXpath );
                // When the node is missing and bThrowIfMissing is false, the method does nothing.
                if ( remove_node == null && bThrowIfMissing )
                    throw new ArgumentException( "XML node with the specified XPath not found", sXpath );

                if ( remove_node == null )
                    return;

                remove_node.ParentNode.RemoveChild( remove_node );
            }
        }

        /// <summary>
        /// Release resources
        /// </summary>
        public void Dispose()
        {
            // Only the watcher is released. The configuration stays usable, and the watcher can be
            // started again later.
            if ( m_watcher != null )
                m_watcher.Dispose();
        }

        /// <summary>
        /// Gets a boolean value subject to conversion
        /// </summary>
        /// <param name="sXpath">The xpath that contains the string representation of the boolean</param>
        /// <returns>The boolean value</returns>
        public bool GetBoolean( string sXpath )
        {
            // Convert.ToBoolean accepts only "True" or "False", in any letter case, after
            // trimming. "1" and "yes" throw FormatException.
            return Convert.ToBoolean( GetString( sXpath ).Trim() );
        }

        /// <summary>
        /// Gets a boolean value subject to conversion
        /// </summary>
        /// <param name="sXpath">The xpath that contains the string representation of the boolean</param>
        /// <param name="bDefaultValue">The default value in case the specified node does not exist</param>
        /// <returns>The boolean value</returns>
        public bool GetBoolean( string sXpath, bool bDefaultValue )
        {
            // Only a missing node returns the default. An empty element passes "" to
            // Convert.ToBoolean, which throws.
            string sValue = GetString( sXpath, null );
            if ( sValue == null )
                return bDefaultValue;

            return Convert.ToBoolean( sValue.Trim() );
        }
        /// <summary>
        /// Gets an array of boolean values subject to conversion
        /// </summary>
        /// <param name="sXpath">The xpath that contains the string representations of boolean</param>
        /// <returns>The array of boolean values</returns>
        public bool[] GetBooleans( string sXpath )
        {
            string[] values = GetStrings( sXpath );
            bool[] result = new bool[ values.Length ];
            for ( int n = 0; n < result.Length; n++ )
            {
                // Array items are not trimmed, unlike the single-value getters, so whitespace
                // around a value throws FormatException.
                result[ n ] = Convert.ToBoolean( values[ n ] );
            }
            return result;
        }

        /// <summary>
        /// Gets a character value subject to conversion
        /// </summary>
        /// <param name="sXpath">The xpath that contains the string representation of the character</param>
        /// <returns>The character value</returns>
        public char GetChar( string sXpath )
        {
            // Convert.ToChar needs exactly one character. Trimming first means a whitespace
            // character such as a space can never be read back.
            return Convert.ToChar( GetString( sXpath ).Trim() );
        }
        
        /// <summary>
        /// Gets a character value subject to conversion
        /// </summary>
        /// <param name="sXpath">The xpath that contains the string representation of the character</param>
        /// <param name="nDefaultValue">The default value in case the specified node does not exist</param>
        /// <returns>The character value</returns>
        public char GetChar( string sXpath, char nDefaultValue )
        {
            string sValue = GetString( sXpath, null );
            if ( sValue == null )
                return nDefaultValue;

            return Convert.ToChar( sValue.Trim() );
        }

        /// <summary>
        /// Gets an array of character values subject to conversion
        /// </summary>
        /// <param name="sXpath">The xpath that contains the string representations of characters</param>
        /// <returns>The array of character values</returns>
        public char[] GetChars( string sXpath )
        {
            string[] values = GetStrings( sXpath );
            char[] result = new char[ values.Length ];
            for ( int n = 0; n < result.Length; n++ )
            {
                // The untrimmed item must be exactly one character long.
                result[ n ] = Convert.ToChar( values[ n ] );
            }
            return result;
        }

        [Obsolete( "Use the GetObject method instead." )]
        public IConfigurationObject GetConfigObject( string sXpath )
        {
            // The lock is re-entrant, so the nested GetConfigObject call on the same thread does
            // not block.
            lock ( m_syncroot )
            {
                XmlNode node = m_root.SelectSingleNode( sXpath );
                if ( node == null || node is XmlElement == false )
                    throw new ArgumentException( "XML Element does not exist", sXpath );

                return GetConfigObject( node as XmlElement );
            }
        }

        [Obsolete( "Use the GetObject method instead." )]
        public IConfigurationObject GetConfigObject( XmlElement elem )
        {
            lock ( m_syncroot )
            {
                return m_configfact.CreateObject( elem );
            }
        }

        [Obsolete( "GetConfigObject method is obsolete. Use the GetObject method instead." )]
        public IConfigurationObject GetConfigObject( string sXpath, IConfigurationObject default_object )
        {
            lock ( m_syncroot )
            {
                XmlNode node = m_root.SelectSingleNode( sXpath );
                // A non-element node, such as an attribute, returns the default instead of
                // throwing.
                if ( node != null && node is XmlElement )
                    return GetConfigObject( node as XmlElement );

                return default_object;
            }
        }

        [Obsolete( "Use the GetObjects method instead." )]
        public IConfigurationObject[] GetConfigObjects( string sXpath )
        {
            lock ( m_syncroot )
            {
                XmlNodeList nodes = GetNodes( sXpath );
                IConfigurationObject[] configs = new IConfigurationObject[ nodes.Count ];
                for ( int n = 0; n < nodes.Count; n++ )
                {
                    // A node that is not an element passes null to the factory.
                    configs[ n ] = GetConfigObject( nodes[ n ] as XmlElement );
                }
                return configs;
            }
        }

        /// <summary>
        /// Gets a configuration reference from the specified XML node
        /// </summary>
        /// <param name="sXpath">the XPath to the ConfigurationReference XML element</param>
        /// <returns>The Configuration reference</returns>
        public ConfigurationReference GetConfigurationReference( string sXpath )
        {
            // A non-element node fails with InvalidCastException in the cast below, not with this
            // message.
            XmlNode node = GetNode( sXpath );

            if ( node == null )
                throw new Exception( "Configuration parameter at the XPath: " + sXpath + " is missing" );

            return GetConfigurationReference( (XmlElement) node );
        }

        /// <summary>
        /// Gets a configuration reference from the specified XML node
        /// </summary>
        /// <param name="elem">the XML element that specifies the Configuration reference</param>
        /// <returns>The Configuration reference</returns>
        public ConfigurationReference GetConfigurationReference( XmlElement elem )
        {
            // A reference is a file plus an XPath. The "file" attribute wins, and the file of this
            // configuration is the fallback.
            ConfigurationReference reference = new ConfigurationReference();

            // Configuration file is the element's attribute
            if ( elem.HasAttribute( "file" ) )
            {
                reference.ConfigurationFile = elem.GetAttribute( "file" );
            }
            else
            {// or use the default configuration file
                // A configuration built from an XmlDocument or XmlElement has no file, so a
                // reference without its own "file" attribute is rejected.
                if (ConfigFile == null || ConfigFile.Trim() == string.Empty)
                    throw new ApplicationException("The element is not a ConfigurationReference:" + elem.Name );
                reference.ConfigurationFile = ConfigFile;
            }

            // A missing "xpath" attribute gives "", not null, because GetAttribute returns an
            // empty string.
            reference.XPath = elem.GetAttribute( "xpath" );

            return reference;
        }

        /// <summary>
        /// Gets a configuration reference from the specified XML node or the default value, if the
        /// node does not exist
        /// </summary>
        /// <param name="sXpath">the XPath to the ConfigurationReference XML element</param>
        /// <param name="cref">The reference object to return in case the specified element does not exist.</param>
        /// <returns>The Configuration reference</returns>
        public ConfigurationReference GetConfigurationReference( string sXpath, ConfigurationReference cref )
        {
            // Only a missing node returns cref. A node that is not an element still throws on the
            // cast.
            XmlNode node = GetNode( sXpath );

            if ( node == null )
                return cref;

            return GetConfigurationReference( (XmlElement) node );
        }

        /// <summary>
        /// Retrieve an encryption provider encapsulating a key from the key file, as specified by the key element
        /// </summary>
        /// <param name="keyelem">The key XmlElement</param>
        /// <returns>The encryption provider with the key loaded</returns>
        protected ICryptoProvider GetCryptoProvider( XmlElement keyelem )
        {
            // Only Rijndael with a key held in a file is supported. Anything else throws, and so
            // does the whole key load.
            ICryptoProvider provider = null;

            string sAlgorithm = keyelem.GetAttribute( "algorithm" );
            // The check ignores case, so "Rijndael" and "RIJNDAEL" are both accepted.
            if ( sAlgorithm.ToLower() != "rijndael" )
                throw new Exception( "Unknown Cryptography Algorithm: " + sAlgorithm );

            provider = new RijndaelProvider();

            string sType = keyelem.GetAttribute( "type" );
            if ( sType.ToLower() != "file" )
                throw new Exception( "Unknown Cryptography storage type: " + sType );

            string sKeyFile;
            // A key file path, like the configuration path, is mapped through Server.MapPath
            // inside an ASP.NET request and used as given otherwise.
            if ( HttpContext.Current != null )
            {
                sKeyFile = HttpContext.Current.Server.MapPath( keyelem.InnerText.Trim() );
            }
            else
            {
                sKeyFile = keyelem.InnerText.Trim();
            }

            // Load encryption key from the key file
            KeyFile key = new KeyFile( sKeyFile, provider );
            // The key is loaded into the provider created above, so the provider returned is the
            // one carrying the key.
            key.Load();

            return provider;
        }

        /// <summary>
        /// Get a date/time value subject to conversion.
        /// </summary>
        /// <param name="sXpath">The xpath that contains the string representation of the date/time, recognized by the DateTime.Parse function</param>
        /// <returns>The date/time value</returns>
        public DateTime GetDateTime( string sXpath )
        {
            // DateTime.Parse uses the current culture, so the same text can give a different date
            // on another culture, or fail to parse.
            return DateTime.Parse( GetString( sXpath ) );
        }

        /// <summary>
        /// Get a date/time value subject to conversion.
        /// </summary>
        /// <param name="sXpath">The xpath that contains the string representation of the date/time, recognized by the DateTime.Parse function</param>
        /// <param name="DefaultValue">The default value to return in case the specified XML path does not exist or is empty</param>
        /// <returns>The date/time value</returns>
        public DateTime GetDateTime( string sXpath, DateTime DefaultValue )
        {
            string sValue = GetString( sXpath, null );
            // Unlike most defaulted getters, empty or whitespace-only content also returns the
            // default.
            if ( sValue != null && sValue.Trim() != string.Empty )
            {
                return DateTime.Parse( sValue.Trim() );
            }
            return DefaultValue;
        }

        public DateTime[] GetDateTimes( string sXpath )
        {
            string[] values = GetStrings( sXpath );
            DateTime[] result = new DateTime[ values.Length ];
            for ( int n = 0; n < result.Length; n++ )
            {
                // Convert.ToDateTime returns DateTime.MinValue for a null string, but element text
                // is never null. An empty element throws FormatException.
                result[ n ] = Convert.ToDateTime( values[ n ] );
            }
            return result;
        }

        /// <summary>
        /// Gets the String resource of the default version from ./string_resources section
        /// </summary>
        /// <param name="sResourceId">The string resource ID (modules.id attribute of string element)</param>
        /// <returns>The default string resource</returns>
        public string GetDefaultStringResource( string sResourceId )
        {
            // A null version makes GetStringResource use "value[@version='default']" first and
            // then "default_value".
            return GetStringResource( sResourceId, null );
        }

        /// <summary>
        /// Gets the string resource of the default version from ./string_resources section
        /// and formats it (string.Format) with the specified arguments.
        /// </summary>
        /// <param name="sResourceId">The string resource ID (modules.id attribute of string element)</param>
        /// <param name="args">The arguments to format the str format argument for string.Format function</param>
        /// <returns>The default string resource</returns>
        public string GetDefaultStringResourceWithArguments( string sResourceId, params object[] args )
        {
            // This resolves to the params overload because args is an object[]. An empty args
            // array returns the resource text after string.Format, so literal braces must be
            // doubled.
            return GetStringResource( sResourceId, null, args );
        }

        /// <summary>
        /// Gets a double value subject to conversion
        /// </summary>
        /// <param name="sXpath">The xpath that contains the string representation of the double</param>
        /// <returns>The double value</returns>
        public double GetDouble( string sXpath )
        {
            return Convert.ToDouble( GetString( sXpath ).Trim() );
        }

        /// <summary>
        /// Gets a double value subject to conversion
        /// </summary>
        /// <param name="sXpath">The xpath that contains the string representation of the double</param>
        /// <param name="dDefaultValue">The default value in case the XML node does not exist</param>
        /// <returns>The double value</returns>
        public double GetDouble( string sXpath, double dDefaultValue )
        {
            string sValue = GetString( sXpath, null );
            if ( sValue == null )
                return dDefaultValue;

            return Convert.ToDouble( sValue.Trim() );
        }
        /// <summary>
        /// Gets an array of double value subject to conversion
        /// </summary>
        /// <param name="sXpath">The xpath that contains the string representations of doubles</param>
        /// <returns>The array of double values</returns>
        public double[] GetDoubles( string sXpath )
        {
            string[] values = GetStrings( sXpath );
            double[] result = new double[ values.Length ];
            for ( int n = 0; n < result.Length; n++ )
            {
                result[ n ] = Convert.ToDouble( values[ n ] );
            }
            return result;
        }

        /// <summary>
        /// Get the value of the configuration parameter as an element of an enum type
        /// </summary>
        /// <typeparam name="T">The type of the enum</typeparam>
        /// <param name="sXpath">The XPath to the configuration node</param>
        public T GetEnum<T>( string sXpath )
        {
            // The lock is taken again in GetEnum(XmlNode), which is allowed because the lock is
            // re-entrant.
            lock ( m_syncroot )
            {
                XmlNode node = GetNode( sXpath );
                if ( node == null )
                    throw new Exception( "Configuration parameter at the XPath: " + sXpath + " is missing" );

                return GetEnum<T>( node );
            }
        }

        /// <summary>
        /// Get the value of the configuration parameter as an element of an enum type
        /// </summary>
        /// <typeparam name="T">The type of the enum</typeparam>
        /// <param name="node">The XML node with the configuration parameter</param>
        public T GetEnum<T>( XmlNode node )
        {
            lock ( m_syncroot )
            {
                // Check if enum element has "values" attribute specifying valid strings
                XmlElement elem = ( XmlElement ) node;
                string sValid = null;
                if ( elem.HasAttribute( "values" ) )
                {
                    // A "values" attribute lists the allowed names separated by commas. Example:
                    // values="Low, High" allows exactly "Low" and "High".
                    sValid = elem.GetAttribute( "values" );
                }

                if ( sValid == null ) // no list of valid values to check against
                    return ( T ) Enum.Parse( typeof( T ), GetStringValue( node ), true );

                // split valid values by the comma char
                string[] valid_array = sValid.Split( new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries );
                string sValue = GetStringValue( node ); // get the string value of the config node

                for ( int n = 0; n < valid_array.Length; n++ )
                {
                    valid_array[ n ] = valid_array[ n ].Trim();
                    // This comparison is case-sensitive and uses the untrimmed node value, so "
                    // Low" or "low" are rejected even though Enum.Parse would accept them.
                    if ( valid_array[ n ] == sValue ) // Compare the trimmed valid value with the node value
                    {
                        return ( T ) Enum.Parse( typeof( T ), sValue, true );
                    }
                }

                throw new Exception( "Configuration parameter contains invalid value: " + sValue );
            }
        }

        /// <summary>
        /// Get the value of the configuration parameter as an element of an enum type
        /// </summary>
        /// <typeparam name="T">The type of the enum</typeparam>
        /// <param name="sXpath">The XPath to the configuration node</param>
        /// <param name="defaultValue">The default value to return in case the specified XPath node does not exist.</param>
        public T GetEnum<T>( string sXpath, T defaultValue )
        {
            lock ( m_syncroot )
            {
                XmlNode node = GetNode( sXpath );
                if ( node == null )
                    return defaultValue;

                return GetEnum<T>( node );
            }
        }

        /// <summary>
        /// Gets an array of enum elements of the specified enum type
        /// </summary>
        /// <typeparam name="T">The type of the zero based enum</typeparam>
        /// <param name="sXpath">The XPath to an enum configuration node that contains the string value of an enum element.</param>
        public T[] GetEnums<T>( string sXpath )
        {
            // Throws at the first node that is missing from the enum or the "values" list; no
            // partial array is returned.
            XmlNodeList nodes = GetNodes( sXpath );

            T[] values = new T[ nodes.Count ];

            for ( int n = 0; n < values.Length; n++ )
            {
                values[ n ] = GetEnum<T>( nodes[ n ] );
            }

            return values;

        }

        /// <summary>
        /// Get the value of the configuration parameter as the enum string.
        /// Configuration file contains string representation of an element in an enum.
        /// If the "values" attribute is specified string element, valid values are scanned
        /// and if the config value is not in the list, an exception is thrown.
        /// 
        /// The enum representation of the value is valid, it is returned in its string form.
        /// </summary>
        /// <param name="sXpath">the XPath to the configuration parameter</param>
        public string GetEnumString( string sXpath )
        {
            // Same validation as GetEnum, but nothing is parsed, so the value is not checked
            // against any enum type.
            lock ( m_syncroot )
            {
                // get the config node and its valid values
                XmlNode node = GetNode( sXpath );
                if ( node == null )
                    throw new Exception( "Configuration parameter at the XPath: " + sXpath + " is missing" );

                // Check if enum element has "values" attribute specifying valid strings
                XmlElement elem = ( XmlElement ) node;
                string sValid = null;
                if ( elem.HasAttribute( "values" ) )
                {
                    sValid = elem.GetAttribute( "values" );
                }

                if ( sValid == null ) // no list of valid values to check against
                    return GetStringValue( node );

                // split valid values by the comma char
                string[] valid_array = sValid.Split( new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries );
                string sValue = GetStringValue( node ); // get the string value of the config node

                for ( int n = 0; n < valid_array.Length; n++ )
                {
                    valid_array[ n ] = valid_array[ n ].Trim();
                    // The comparison is exact and case-sensitive against the raw node text.
                    if ( valid_array[ n ] == sValue ) // Compare the trimmed valid value with the node value
                    {
                        return sValue;
                    }
                }

                throw new Exception( "Configuration parameter at the XPath " + sXpath + " contains invalid value: " + sValue );
            }
        }
    
        /// <summary>
        /// Gets a function point: a combination of a function argument value and the value of the function at the argument.
        /// </summary>
        /// <param name="sXpath">The XPath to the function point value</param>
        /// <returns>The function point</returns>
        public FunctionPoint GetFunctionPoint( string sXpath )
        {
            lock ( m_syncroot )
            {
                XmlNode node = GetNode( sXpath );
                // An existing node that is not an element throws here, while the defaulted
                // overload returns its default for it.
                if ( node == null || node is XmlElement == false )
                    throw new ArgumentException( "XPath does not exist or does not specify an XML element", sXpath );
            
                return GetFunctionPoint( node );
            }
        }
    
        /// <summary>
        /// Gets a function point: a combination of a function argument value and the value of the function at the argument.
        /// </summary>
        /// <param name="node">The XML node with the function point</param>
        /// <returns>The function point</returns>
        protected FunctionPoint GetFunctionPoint( XmlNode node )
        {
            // Ensure node is an Xml element
            if ( node is XmlElement == false )
                throw new ArgumentException( "XML node for a name-value pair must be an XML Element" );
        
            // Get the attribute - argument value to the function
            string sArgument = (node as XmlElement).GetAttribute( "argument" );
        
            // The body of the element must contain the function point
            string sValue = GetStringValue( node );
        
            return new FunctionPoint( Convert.ToDouble( sArgument ), Convert.ToDouble( sValue ) );
        }

        /// <summary>
        /// Gets a name-value function point: a combination of a function argument value and the value of the function at the argument.
        /// </summary>
        /// <param name="sXpath">The XPath to the function point value</param>
        /// <param name="DefaultPoint">The default point if the specified XPath does not exist</param>
        /// <returns>The function point</returns>
        public FunctionPoint GetFunctionPoint( string sXpath, FunctionPoint DefaultPoint )
        {
            lock ( m_syncroot )
            {
                XmlNode node = GetNode( sXpath );
                if ( node == null || node is XmlElement == false )
                    return DefaultPoint;

                return GetFunctionPoint( node );
            }
        }

        /// <summary>
        /// Gets an array of function points
        /// </summary>
        /// <param name="sXpath">The XPath to the nodes with function points</param>
        /// <returns>The array of function points</returns>
        public FunctionPoint[] GetFunctionPoints( string sXpath )
        {
            // The array keeps the order of the nodes in the document. A node that is not an
            // element makes the whole call throw.
            FunctionPoint[] points = null;

            // Get all function point elements
            XmlNodeList nodes = GetNodes( sXpath );
            points = new FunctionPoint[ nodes.Count ];

            for ( int n = 0; n < nodes.Count; n++ )
            {
                points[ n ] = GetFunctionPoint( nodes[ n ] );
            }

            return points;
        }

        /// <summary>
        /// Get an integer value subject to conversion
        /// </summary>
        /// <param name="sXpath">String representation of the integer</param>
        /// <returns>Integer value</returns>
        public int GetInt( string sXpath )
        {
            // Convert.ToInt32 throws OverflowException outside the Int32 range and FormatException
            // on decimal text such as "1.5".
            return Convert.ToInt32( GetString( sXpath ).Trim() );
        }

        /// <summary>
        /// Get an integer value subject to conversion
        /// </summary>
        /// <param name="sXpath">String representation of the integer</param>
        /// <param name="nDefaultValue">The default value in case the specified node does not exist</param>
        /// <returns>Integer value</returns>
        public int GetInt( string sXpath, int nDefaultValue )
        {
            string sValue = GetString( sXpath, null );
            if ( sValue == null )
                return nDefaultValue;

            // An empty element throws FormatException; only a missing node returns the default.
            return Convert.ToInt32( sValue.Trim() );
        }

        /// <summary>
        /// Get an array of integer value subject to conversion
        /// </summary>
        /// <param name="sXpath">String representations of the integers</param>
        /// <returns>Integer values</returns>
        public int[] GetInts( string sXpath )
        {
            string[] values = GetStrings( sXpath );
            int[] result = new int[ values.Length ];
            for ( int n = 0; n < result.Length; n++ )
            {
                result[ n ] = Convert.ToInt32( values[ n ] );
            }
            return result;
        }

        /// <summary>
        /// Get an integer value subject to conversion
        /// </summary>
        /// <param name="sXpath">String representation of the integer</param>
        /// <returns>Integer value</returns>
        public long GetLong( string sXpath )
        {
            return Convert.ToInt64( GetString( sXpath ).Trim() );
        }

        /// <summary>
        /// Get an integer value subject to conversion
        /// </summary>
        /// <param name="sXpath">String representation of the integer</param>
        /// <param name="nDefaultValue">The default value in case the specified node does not exist</param>
        /// <returns>Integer value</returns>
        public long GetLong( string sXpath, long nDefaultValue )
        {
            string sValue = GetString( sXpath, null );
            if ( sValue == null )
                return nDefaultValue;

            return Convert.ToInt64( sValue.Trim() );
        }
        /// <summary>
        /// Get an array of integer value subject to conversion
        /// </summary>
        /// <param name="sXpath">String representations of the integers</param>
        /// <returns>Integer values</returns>
        public long[] GetLongs( string sXpath )
        {
            string[] values = GetStrings( sXpath );
            long[] result = new long[ values.Length ];
            // The long index is allowed because C# accepts long array indices.
            for ( long n = 0; n < result.Length; n++ )
            {
                result[ n ] = Convert.ToInt64( values[ n ] );
            }
            return result;
        }
    
        /// <summary>
        /// Gets a name-value pair configuration parameter
        /// </summary>
        /// <param name="sXpath">The XPath to the name-value pair</param>
        /// <returns>The Name-Value configuration parameter</returns>
        public NameValuePair GetNameValuePair( string sXpath )
        {
            lock ( m_syncroot )
            {
                XmlNode node = GetNode( sXpath );
                if ( node == null || node is XmlElement == false )
                    throw new ArgumentException( "XPath does not exist or does not specify an XML element", sXpath );
            
                return GetNameValuePair( node );
            }
        }
    
        /// <summary>
        /// Gets a name-value pair configuration parameter
        /// </summary>
        /// <param name="node">The XML node with the name-value pair</param>
        /// <returns>The Name-Value configuration parameter</returns>
        protected NameValuePair GetNameValuePair( XmlNode node )
        {
            // Ensure node is an Xml element
            if ( node is XmlElement == false )
                throw new ArgumentException( "XML node for a name-value pair must be an XML Element" );
            
            
            string sName;
            XmlElement name_value_elem = node as XmlElement;

            // "id" takes precedence over "name". When neither attribute is present, the name is
            // "".
            if ( name_value_elem.HasAttribute( "id" ) )
            {
                sName = name_value_elem.GetAttribute( "id" );
            }
            else
            {
                sName = name_value_elem.GetAttribute( "name" );
            }
                
            // An encrypted value is decrypted through GetStringValue, but the name itself is never
            // encrypted.
            return new NameValuePair( sName, GetStringValue( node ) );
        }
    
        /// <summary>
        /// Gets a name-value pair configuration parameter
        /// </summary>
        /// <param name="sXpath">The XPath to the name-value pair</param>
        /// <param name="DefaultPair">The name-value pair to return if the specified XPath does not exist</param>
        /// <returns>The Name-Value configuration parameter</returns>
        public NameValuePair GetNameValuePair( string sXpath, NameValuePair DefaultPair )
        {
            lock ( m_syncroot )
            {
                XmlNode node = GetNode( sXpath );
                if ( node == null || node is XmlElement == false )
                    return DefaultPair;
            
                return GetNameValuePair( node );
            }
        }

        /// <summary>
        /// Gets an array of name-value pairs
        /// </summary>
        /// <param name="sXpath">The XPath to the nodes with name-value pairs</param>
        /// <returns>The array of name-value pairs</returns>
        public NameValuePair[] GetNameValuePairs( string sXpath )
        {
            NameValuePair[] pairs = null;

            // Get all name value pair elements
            XmlNodeList nodes = GetNodes( sXpath );
            pairs = new NameValuePair[ nodes.Count ];

            for ( int n = 0; n < nodes.Count; n++ )
            {
                pairs[ n ] = GetNameValuePair( nodes[ n ] );
            }            

            return pairs;
        }

        /// <summary>
        /// Get an XML node 
        /// </summary>
        /// <param name="sXpath">The XPath to the configuration node</param>
        public XmlNode GetNode( string sXpath )
        {
            lock ( m_syncroot )
            {
                // A relative XPath is resolved from m_root. A syntax error throws XPathException.
                return m_root.SelectSingleNode( sXpath ); 
            }
        }

        /// <summary>
        /// Get an XML node 
        /// </summary>
        /// <param name="sXpath">The XPath to the configuration node</param>
        public XmlNode GetNode( string sXpath, XmlNode defaultNode )
        {
            lock ( m_syncroot )
            {
                XmlNode node = m_root.SelectSingleNode( sXpath ); 
                if ( node != null )
                    return node;
                else
                    return defaultNode;
            }
        }

        /// <summary>
        /// Gets the list of XML nodes with the specified xpath
        /// </summary>
        /// <param name="sXpath">The xpath for the nodes to load</param>
        /// <returns>The XML node list</returns>
        public XmlNodeList GetNodes( string sXpath )
        {
            lock ( m_syncroot )
            {
                // The returned list may be evaluated lazily by XmlNodeList. Reading it after the
                // lock is released can see changes made by other threads.
                return m_root.SelectNodes( sXpath ); 
            }
        }

        /// <summary>
        /// Get the non unique XPath for the node
        /// </summary>
        /// <param name="n">The node for which to return XPATH</param>
        /// <param name="sPath">The partial xpath (between the starting root / and the endding node element</param>
        /// <returns>The path for the specified node</returns>
        private static string GetNonUniqueXPath( XmlNode n, string sPath )
        {
            // stop at the document node
            if ( n != null && n.Name != "#document" )
            {
                // include names in the path
                sPath = "/" + n.Name + sPath;

                // explore upwards
                return GetNonUniqueXPath( n.ParentNode, sPath );
            }

            return sPath;
        }

        public T GetObject<T>( string sXpath )
        {
            lock ( m_syncroot )
            {
                // Same as the obsolete GetConfigObject: the element is handed to the factory and
                // the result is cast to T. A wrong type throws InvalidCastException.
                XmlNode node = m_root.SelectSingleNode( sXpath );
                if ( node == null || node is XmlElement == false )
                    throw new ArgumentException( "XML Element does not exist", sXpath );

                return GetObject<T>( node as XmlElement );
            }
        }
        public T GetObject<T>( XmlElement elem )
        {
            lock ( m_syncroot )
            {
                return ( T ) m_configfact.CreateObject( elem );
            }            
        }

        /// <summary>
        /// Gets a configuration object specified by the Control Parameter Reference.
        /// XmlElement specified by the XPath must be the (./)Class element in the Control Parameter Reference.
        /// </summary>
        public T GetObject<T>( string sXPath, string sClassMapXPath )
        {
            XmlNode node = GetNode( sXPath );
            // A missing class-map node is not checked here. It becomes null and is rejected later,
            // only if the element carries no class and assembly information of its own.
            if ( node == null )
                throw new Exception( "Setting with the following XPath not found: " + sXPath );

            return GetObject<T>( ( XmlElement ) node, sClassMapXPath );
        }

        /// <summary>
        /// Gets a configuration object specified by the Control Parameter Reference.
        /// XmlElement specified by the XPath must be the (./)Class element in the Control Parameter Reference.
        /// </summary>
        public T GetObject<T>( XmlElement elem, string sClassMapXPath )
        {
            XmlNode map_node = GetNode( sClassMapXPath );
            return GetObject<T>( elem, ( XmlElement ) map_node );
        }

        /// <summary>
        /// Gets a configuration object specified by the Control Parameter Reference.
        /// XmlElement specified by the XPath must be the Control Parameter Reference element or element that contains (.)Xml element
        /// of the Control Parameter Reference.
        /// </summary>
        public T GetObject<T>( XmlElement elem, XmlElement classMapElem )
        {
            lock ( m_syncroot )
            {

                // If the config_settings element has Class and Assembly attributes, return immediately
                XmlNode node_class = elem.SelectSingleNode( "@class | class" );
                XmlNode node_assembly = elem.SelectSingleNode( "@assembly | assembly" );
            
                if ( node_class != null && node_assembly != null )
                {
                    string sClass = node_class.InnerText;
                    string sAssembly = node_assembly.InnerText;
                    return GetObject<T>( elem, sAssembly, sClass );
                }

                if ( classMapElem == null )
                    throw new ArgumentException( "Class Map Element reference is null" );
                // The class map is read through a temporary XmlConfig whose root is the map
                // element. Its constructor also loads the crypto keys found in that document
                // again.
                XmlConfig config = new XmlConfig( classMapElem );

                // The map is looked up by the element's own name. Example: for <logger>, the map
                // must contain logger/@class and logger/@assembly, or GetString throws.
                string sClass2 = config.GetString( elem.Name + "/@class" );
                string sAssembly2 = config.GetString( elem.Name + "/@assembly" );

                return ( T ) m_configfact.CreateObject( elem, sAssembly2, sClass2 );                    
            }
        }

        public T GetObject<T>( string sXpath, string sAssembly, string sClass )
        {
            lock ( m_syncroot )
            {
                XmlNode node = m_root.SelectSingleNode( sXpath );
                if ( node == null || node is XmlElement == false )
                    throw new ArgumentException( "XML Element does not exist", sXpath );

                return GetObject<T>( node as XmlElement, sAssembly, sClass );
            }
        }
        public T GetObject<T>( XmlElement elem, string sAssembly, string sClass )
        {
            lock ( m_syncroot )
            {
                return ( T ) m_configfact.CreateObject( elem, sAssembly, sClass );
            }            
        }

        public List<T> GetObjects<T>( string sXpath )
        {
            lock ( m_syncroot )
            {
                XmlNodeList nodes = GetNodes( sXpath );
                List<T> values = new List<T>();
                for ( int n = 0; n < nodes.Count; n++ )
                {
                    T obj = GetObject<T>( nodes[ n ] as XmlElement );
                    values.Add( obj );
                }
                return values;
            }
        }

        /// <summary>
        /// Gets a configuration object specified by the Control Parameter Reference.
        /// XmlElement specified by the XPath must be the Control Parameter Reference element or element that contains (.)Xml element
        /// of the Control Parameter Reference.
        /// </summary>
        public List<T> GetObjects<T>( string sXpath, string sClassMapXPath )
        {
            // A missing class-map node leaves this null. The call fails only for elements that
            // need the map.
            XmlElement classMapElement = ( XmlElement ) GetNode( sClassMapXPath );
            return GetObjects<T>( sXpath, classMapElement );
        }

        /// <summary>
        /// Gets a configuration object specified by the Control Parameter Reference.
        /// XmlElement specified by the XPath must be the Control Parameter Reference element or element that contains (.)Xml element
        /// of the Control Parameter Reference.
        /// </summary>
        public List<T> GetObjects<T>( string sXpath, XmlElement classMapElement )
        {
            lock ( m_syncroot )
            {
                XmlNodeList nodes = GetNodes( sXpath );
                List<T> values = new List<T>();
                for ( int n = 0; n < nodes.Count; n++ )
                {
                    XmlElement elem = ( XmlElement ) nodes[ n ];
                    T obj = GetObject<T>( elem, classMapElement );
                    values.Add( obj );
                }
                return values;
            }
        }

        public List<T> GetObjects<T>( string sXpath, string sAssembly, string sClass )
        {
            lock ( m_syncroot )
            {
                XmlNodeList nodes = GetNodes( sXpath );
                List<T> values = new List<T>();
                for ( int n = 0; n < nodes.Count; n++ )
                {
                    T obj = GetObject<T>( nodes[ n ] as XmlElement, sAssembly, sClass );
                    values.Add( obj );
                }
                return values;
            }
        }

        /// <summary>
        /// Get the configuration result as a string 
        /// </summary>
        /// <param name="sXpath">The XPath to the configuration node</param>
        public string GetString( string sXpath )
        {
            // Only a missing node throws. An empty element returns "".
            lock ( m_syncroot )
            {
                XmlNode node = GetNode( sXpath );

                if ( node == null )
                    throw new Exception( "Configuration parameter at the XPath: " + sXpath + " is missing" );

                return GetStringValue( node );
            }
        }

        /// <summary>
        /// Get the configuration result as a string 
        /// </summary>
        /// <param name="sXpath">The XPath to the string configuration parameter</param>
        /// <param name="sDefaultValue">The default value in case the XML node is not found</param>
        public string GetString( string sXpath, string sDefaultValue )
        {
            lock ( m_syncroot )
            {
                XmlNode node = GetNode( sXpath );

                if ( node == null )
                    return sDefaultValue;

                return GetStringValue( node );
            }
        }

        /// <summary>
        /// Gets an array of string values. The XmlElement must contain elements that contain
        /// string values.
        /// </summary>
        /// <param name="sXpathArrayXmlElement">The XmlElement within which to search for elements that specify array of strings</param>
        /// <returns>The array of string specified by child XmlElements</returns>
        public string[] GetStringArray( string sXpathArrayXmlElement )
        {
            lock ( m_syncroot )
            {
                // A missing node or a node that is not an element throws. An element with no
                // children returns an empty array.
                if ( GetNode( sXpathArrayXmlElement ) is XmlElement == false )
                    throw new ArgumentException( "XML Element with the specified path not found", sXpathArrayXmlElement );

                return GetStrings( sXpathArrayXmlElement + "/*" );
            }
        }

        /// <summary>
        /// Gets an array of string values. The XmlElement must contain elements that contain
        /// string values.
        /// </summary>
        /// <param name="sXpathArrayXmlElement">The XmlElement within which to search for elements that specify array of strings</param>
        /// <param name="default_array">The value to return if the string array XML element is not found</param>
        /// <returns>The array of string specified by child XmlElements</returns>
        public string[] GetStringArray( string sXpathArrayXmlElement, string[] default_array  )
        {
            lock ( m_syncroot )
            {
                if ( GetNode( sXpathArrayXmlElement ) is XmlElement == true )
                    return GetStrings( sXpathArrayXmlElement + "/*" );

                return default_array;
            }
        }

        /// <summary>
        /// Gets the String resource of the specified version from ./string_resources section
        /// </summary>
        /// <param name="sResourceId">The string resource ID (id attribute of string element)</param>
        /// <param name="sVersion">The version of the resource to return</param>
        /// <returns>The default string resource</returns>
        public string GetStringResource( string sResourceId, string sVersion )
        {
            // The id is inserted into the XPath unquoted, so an id containing an apostrophe breaks
            // the expression and throws XPathException.
            XmlNode resource_node = GetNode( "//string_resources/string[@resource_id='" + sResourceId + "']" );
            return GetStringResource( sResourceId, sVersion, resource_node );
        }
        /// <summary>
        /// Gets the String resource of the specified version from ./string_resources section
        /// </summary>
        /// <param name="sResourceId">The string resource ID (id attribute of string element)</param>
        /// <param name="sVersion">The version of the resource to return</param>
        /// <param name="sDefaultValue">The default value if the specified resource ID is not found in the resource XML section.</param>
        /// <returns>The default string resource</returns>
        public string GetStringResource( string sResourceId, string sVersion, string sDefaultValue )
        {
            // Every failure returns the default: a missing resource, missing versions, a bad XPath
            // or a decryption error.
            try
            {
                XmlNode resource_node = GetNode("//string_resources/string[@resource_id='" + sResourceId + "']" );
                return GetStringResource( sResourceId, sVersion, resource_node );
            }
            catch ( Exception ) // if not found, e.g., don't exist or format is wrong, return default
            {
                return sDefaultValue;
            }
        }
        
        /// <summary>
        /// Gets the string resource of the specified version from ./string_resources section
        /// </summary>
        /// <param name="sResourceId">The string resource id</param>
        /// <param name="sVersion">The version of the resource to retrieve</param>
        /// <param name="node">The XML node that defines the string resource.</param>
        /// <returns>The string resource of the specified version, or the default value
        /// of the resource if the version is not found</returns>
        protected string GetStringResource( string sResourceId, string sVersion, XmlNode node )
        {
            // Use the default version if none is specified
            if ( sVersion == null || sVersion == string.Empty )
                sVersion = "default";

            if ( node == null )
                throw new ArgumentException( "XML node for string resource must not be null", sResourceId );

            // ensure the resource node is an element
            if ( node is XmlElement == false )
                throw new ArgumentException( "XML Node for string resource must be an XML Element", sResourceId );

            // Get the node with the matching version
            XmlNode temp_lang_node = node.SelectSingleNode( "value[@version='"+ sVersion +"']" );

            // If version node not found, use the default value
            if ( temp_lang_node == null )
            {
                temp_lang_node = node.SelectSingleNode( "default_value" );
            }

            if ( temp_lang_node == null )
                throw new ArgumentException( "Default value is not specified in a string resource", sResourceId );

            // GetXmlValue returns the inner XML, so markup inside a resource is returned
            // unescaped.
            return GetXmlValue( temp_lang_node );
        }

        /// <summary>
        /// Gets the string resource of the specified version from ./string_resources section
        /// and formats it (string.Format) with the specified arguments.
        /// </summary>
        /// <param name="sResourceId">The string resource ID (modules.id attribute of string element)</param>
        /// <param name="args">The arguments to format the str format argument for string.Format function</param>
        /// <returns>The default string resource</returns>
        public string GetStringResource( string sResourceId, string sVersion, params object[] args )
        {
            // Calls the two-string overload, which has no default, so a missing resource throws
            // before formatting.
            return string.Format( GetStringResource( sResourceId, sVersion ), args );
        }

        /// <summary>
        /// Gets the string resource of the specified version from ./string_resources section
        /// and formats it (string.Format) with the specified arguments.
        /// </summary>
        /// <param name="sResourceId">The string resource ID (modules.id attribute of string element)</param>
        /// <param name="sVersion">The version of the resource. If null, the default string resource is returned.</param>
        /// <param name="args">The arguments to format the str format argument for string.Format function</param>
        /// <returns>The default string resource</returns>
        public string GetStringResourceWithArguments( string sResourceId, string sVersion, params object[] args )
        {
            return GetStringResource( sResourceId, sVersion, args );
        }

        /// <summary>
        /// Gets an array of string values at the specified XPath
        /// </summary>
        /// <param name="sXpath">The XPath at which to search for string values</param>
        /// <returns>The array of string values, subject to decryption depending on the encryption/crypto settings</returns>
        public string[] GetStrings( string sXpath )
        {
            lock ( m_syncroot )
            {
                XmlNodeList nodes = GetNodes( sXpath );

                string[] sNodeValues = new string[ nodes.Count ];

                for ( int n = 0; n < sNodeValues.Length; n++ )
                {
                    // Each node is decrypted on its own through its own crypto_key_ref. Plain and
                    // encrypted items can be mixed.
                    sNodeValues[ n ] = GetStringValue( nodes[ n ] );
                }

                return sNodeValues;
            }
        }

        /// <summary>
        /// Get the inner text of the XML node. For a text node, the value is returned as is.
        /// For an element node, the InnerText property is used.
        /// </summary>
        /// <param name="node">The node to get the value from</param>
        /// <returns>The string value of the node</returns>
        public string GetStringValue( XmlNode node )
        {
            if ( node is XmlElement )
            {
                XmlElement elem = ( XmlElement ) node;
                // An element with crypto_key_ref holds Base64 ciphertext. Its trimmed text is
                // decrypted and read as UTF-8.
                if ( elem.HasAttribute( tag.crypto_key_ref ) )
                {
                    string key = elem.GetAttribute( tag.crypto_key_ref );
                    Cryptographer crypto = new Cryptographer( ( ICryptoProvider ) m_CryptoProviders[ key ] );
                    return crypto.DecryptToUtf8Text( elem.InnerText.Trim() );
                }
                else
                {
                    // InnerText concatenates all descendant text, so an element with child
                    // elements returns their combined text.
                    return node.InnerText;
                }
            }
            else
            {
                // Attributes and text nodes are never decrypted, even when a crypto_key_ref is
                // present nearby.
                return node.InnerText;
            }
        }

        /// <summary>
        /// Get a TimeSpan value subject to conversion. The string representation
        /// must be formatted in a way accepted by the TimeSpan.Parse function.
        /// </summary>
        /// <param name="sXpath">The xpath that contains the string representation of the TimeSpan formatted in a way accepted by TimeSpan.Parse function.</param>
        /// <returns>The TimeSpan value</returns>
        public TimeSpan GetTimeSpan( string sXpath )
        {
            // Example: "01:30:00" parses to 90 minutes, and "1.02:00:00" to 1 day and 2 hours. A
            // bare "90" parses as 90 days.
            return TimeSpan.Parse( GetString( sXpath ) );
        }

        /// <summary>
        /// Get a TimeSpan value subject to conversion.
        /// </summary>
        /// <param name="sXpath">The xpath that contains the string representation of the TimeSpan</param>
        /// <param name="DefaultValue">The default value to return in case the specified XML path does not exist or is empty. The
        /// string representation of the TimeSpan value  must be formatted in a way accepted by TimeSpan.Parse function.</param>
        /// <returns>The date/time value</returns>
        public TimeSpan GetTimeSpan( string sXpath, TimeSpan DefaultValue )
        {
            string sValue = GetString( sXpath, null );
            if ( sValue != null && sValue.Trim() != string.Empty )
            {
                return TimeSpan.Parse( sValue.Trim() );
            }
            return DefaultValue;
        }

        public TimeSpan[] GetTimeSpanss( string sXpath )
        {
            string[] values = GetStrings( sXpath );
            TimeSpan[] result = new TimeSpan[ values.Length ];
            for ( int n = 0; n < result.Length; n++ )
            {
                // Items are not trimmed here, but TimeSpan.Parse itself allows leading and
                // trailing white space.
                result[ n ] = TimeSpan.Parse( values[ n ] );
            }
            return result;
        }

        /// <summary>
        /// Get the configuration result as a string 
        /// </summary>
        /// <param name="sXpath">The XPath to the string configuration parameter</param>
        public string GetXml( string sXpath )
        {
            lock ( m_syncroot )
            {
                XmlNode node = GetNode( sXpath );

                if ( node == null )
                    throw new Exception( "Configuration parameter at the XPath: " + sXpath + " is missing" );

                // Returns the inner markup. Decryption happens only for an element that carries
                // crypto_key_ref.
                return GetXmlValue( node );
            }
        }

        /// <summary>
        /// Get the configuration result as a string 
        /// </summary>
        /// <param name="sXpath">The XPath to the string configuration parameter</param>
        /// <param name="sDefaultValue">The default value in case the XML node is not found</param>
        public string GetXml( string sXpath, string sDefaultValue )
        {
            lock ( m_syncroot )
            {
                XmlNode node = GetNode( sXpath );

                if ( node == null )
                    return sDefaultValue;

                return GetXmlValue( node );
            }
        }

        /// <summary>
        /// Gets the XML resource specified by an XPath for an XML node containing resource
        /// and a resource id atribute, e.g.:
        /// <resource id="html_page"><value version="1.2">Html Value</value><value version="default">1.1> Html Value</value></resource>
        /// </summary>
        /// <param name="sXpathResourceElements">The xpath for all resource elements</param>
        /// <param name="sResourceId">The id for which to return the xml resource</param>
        /// <returns>The xml resource</returns>
        public string GetXmlResource( string sXpathResourceElements, string sResourceId )
        {
            // The value element name passed here is "value" and the version attribute is "version".
            // The resulting path is [@id='<resource>']/value[@version='default'], which matches
            // the value/@version layout in the summary example.
            return GetXmlResource( sXpathResourceElements, "id", sResourceId, "value", "version", "default" );
        }

        /// <summary>
        /// Gets the XML resource of specified version specified by an XPath for an XML node containing resource
        /// and a resource id atribute, e.g.:
        /// <resource id="html_page"><value version="1.2">Html Value</value><value version="default">1.1> Html Value</value></resource>
        /// </summary>
        /// <param name="sXpathResourceElements">The xpath for all resource elements</param>
        /// <param name="sResourceId">The id for which to return the xml resource</param>
        /// <param name="sVersion">The version of the XML resource</param>
        /// <returns>The xml resource</returns>
        public string GetXmlResource( string sXpathResourceElements, string sResourceId, string sVersion )
        {
             return GetXmlResource( sXpathResourceElements, "id", sResourceId, "value", "version", sVersion );
        }

        /// <summary>
        /// Gets the XML resource of specified version specified by an XPath for an XML node containing resource
        /// and a attributes as specified by function parameters, e.g.:
        /// <resource sResourceIdAttributeName="html_page"><value value_attribute_name="1.2">Html Value</value><value value_attribute_name="version_attr_name">1.1> Html Value</value></resource>
        /// </summary>
        /// <param name="sXpathResourceElements">The xpath for resource element</param>
        /// <param name="sResourceIdAttributeName">The ID attribute name for the resource element</param>
        /// <param name="sResourceId">The id for which to return the xml resource</param>
        /// <param name="sValueAttributeName">The value attribute name</param>
        /// <param name="sVersionAttributeName">The attribute name for value element for the resource version</param>
        /// <param name="sVersion">The version of the XML resource</param>
        /// <returns>The xml resource</returns>
        public string GetXmlResource( string sXpathResourceElements, string sResourceIdAttributeName, string sResourceId, string sValueAttributeName, string sVersionAttributeName, string sVersion )
        {
            // An empty version is treated as "default". Only when the asked-for version is missing
            // does the default entry serve as fallback.
            if ( sVersion == null || sVersion == string.Empty )
                sVersion = "default";

            // All parts are joined into one XPath without escaping. Example:
            // ("//res","id","p","value","version","1.2") gives
            // //res[@id='p']/value[@version='1.2'].
            string sResource = sXpathResourceElements + "[@" + sResourceIdAttributeName + "='" + sResourceId + "']/" + sValueAttributeName + "[@" + sVersionAttributeName + "='" + sVersion + "']";
            XmlNode node = GetNode( sResource );

            // If the specified version is not found, try the default version
            if ( node == null )
            {
                string sDefaultResource = sXpathResourceElements + "[@" + sResourceIdAttributeName + "='" + sResourceId + "']/" + sValueAttributeName + "[@" + sVersionAttributeName + "='default']";
            
                node = GetNode( sDefaultResource );
                // The message names the asked-for path, not the default path that was tried after
                // it.
                if ( node == null )
                    throw new ArgumentException( "XML resource not found or does not have a default value: " + sResource );
            }

            // Return the found version of the XML value
            return GetXmlValue( node );
        }

        /// <summary>
        /// Get the inner XML of the XML node. XmlElement must be present.
        /// </summary>
        /// <param name="node">The node to get the value from</param>
        /// <returns>The string value of the node</returns>
        public string GetXmlValue( XmlNode node )
        {
            if ( node is XmlElement )
            {
                XmlElement elem = ( XmlElement ) node;
                if ( elem.HasAttribute( tag.crypto_key_ref ) )
                {
                    string sKey = elem.GetAttribute( tag.crypto_key_ref );
                    Cryptographer crypto = new Cryptographer( ( ICryptoProvider ) m_CryptoProviders[ sKey ] );
                    // Decrypted text is returned as it is and not parsed as XML.
                    return crypto.DecryptToUtf8Text( elem.InnerText.Trim() );
                }
            }

            // InnerXml keeps child markup and entity escapes. Example: "a&amp;b" stays "a&amp;b",
            // while InnerText gives "a&b".
            return node.InnerXml;            
        }

        /// <summary>
        /// Get the XPath for the node. In addition to the path, corresponding to the root
        /// of an xml document, it also adds index [position()=x] if more than one
        /// node with the given path exists.
        /// </summary>
        /// <param name="n">XML node for which the xpath is needed</param>
        public string GetXPath( XmlNode n )
        {
            // Get non-unique xpath
            string sTemp = ( GetNonUniqueXPath( n, "" ) + "/" ).Substring( 1 );

            int n1 = sTemp.IndexOf( "/" );
            StringBuilder sTempPath = new StringBuilder();

            // partition the non unique xpath into a parent and child XmlNode
            // for each parent add index of the child if it is in the lis
            while ( n1 != -1 )
            {
                sTempPath.Append( "/" + sTemp.Substring( 0, n1 ) );
                sTemp = sTemp.Substring( n1 + 1 );
                // The index is added only when the node being looked up appears among the matches.
                // Ancestors never get one, because only n itself is compared.
                XmlNodeList nodes = GetNodes( sTempPath.ToString() );
                if ( nodes.Count > 1 )
                {
                    for ( int n2 = 0; n2 < nodes.Count; n2++ )
                    {
                        if ( nodes[ n2 ] == n )
                        {
                            sTempPath.Append( string.Format( "[position() = {0}]", n2 + 1 ) );
                        }
                    }
                }

                // sTemp now starts at the next step, which ends at its first "/".
                n1 = sTemp.IndexOf( "/" );
            }

            return sTempPath.ToString();
        }

        /// <summary>
        /// Get the XPath for the node. In addition to the path, corresponding to the root
        /// of an xml document, it also adds index [position()=x], if the parent element contains
        /// more than one element of the node type (including the index itself)
        /// </summary>
        /// <param name="n">XML node for which the xpath is needed</param>
        public string GetXPathEnum( XmlNode n )
        {
            // Get non-unique xpath
            string sTemp = ( GetNonUniqueXPath( n, "" ) + "/" ).Substring( 1 );

            int n1 = sTemp.IndexOf( "/" );
            StringBuilder sTempPath = new StringBuilder();

            // partition the non unique xpath into a parent and child XmlNode
            // for each parent add index of the child if it is in the lis
            while ( n1 != -1 )
            {
                sTempPath.Append( "/" );
                sTemp = sTemp.Substring( n1 + 1 );
                // Every step matches "*", so only the position among all elements is written. A
                // step gets no index when n is not found there.
                XmlNodeList nodes = GetNodes( sTempPath.ToString() + "*" );
                if ( nodes.Count >= 1 )
                {
                    for ( int n2 = 0; n2 < nodes.Count; n2++ )
                    {
                        if ( nodes[ n2 ] == n ) // add the location if the node is found
                        {
                            sTempPath.Append( string.Format( "*[position() = {0}]", n2 + 1 ) );
                        }
                    }
                }

                if ( n1 < sTemp.Length )
                {
                    n1 = sTemp.IndexOf( "/", n1 + 1 );
                }
                else
                    n1 = -1;
            }

            return sTempPath.ToString();
        }

        /// <summary>
        /// Load the configuration file specified in the construct. If none specified, an empty configuration is created.
        /// </summary>
        public void LoadConfig()
        {
            lock ( m_syncroot )
            {

                if ( m_sConfigFile != null )
                {
                    // The file is read whenever it exists. A parse error throws and leaves the
                    // previous m_root in place.
                    if ( File.Exists( m_sConfigFile ) )
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.Load( m_sConfigFile );
                        m_root = doc.DocumentElement;

                        // load encryption algorithms
                        LoadCryptoProviders();
                    }
                    else
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.AppendChild( doc.CreateElement( "configuration" ) );
                        m_root = doc.DocumentElement;

                        // A missing file is created at once with an empty root. This can fail when
                        // the directory does not exist or cannot be written to.
                        Save( m_root, m_sConfigFile );

                    }
                }
                else
                {
                    XmlDocument doc = new XmlDocument();
                    doc.AppendChild( doc.CreateElement( "configuration" ) );
                    m_root = doc.DocumentElement;
                }
            }
        }

        /// <summary>
        /// Loads encryption key provider from cryto_keys/key XML elements.
        /// Current implementation supports Rijndael Encryption algorithm with the key stored in
        /// "file" format.
        /// </summary>
        protected void LoadCryptoProviders()
        {
            // The "//" search scans the whole document, so key elements anywhere in it count.
            // Later keys with the same id replace earlier ones.
            foreach ( XmlElement eachKeyElem in m_root.SelectNodes( "//crypto_keys/key" ) )
            {
                string sID = eachKeyElem.GetAttribute( "id" );
                // A key element without an id is stored under "", and any key failure aborts
                // loading of the rest.
                m_CryptoProviders[ sID ] = GetCryptoProvider( eachKeyElem );
            }
        }

        /// <summary>
        /// Fired when the specified configuration file has changed by the external application.
        /// </summary>

        public delegate void ConfigurationChangedDelegate();
        public event ConfigurationChangedDelegate ConfigurationChanged;
        private void m_watcher_FileChanged( string sDir, string sFile, WatcherChangeTypes ChangeType )
        {
            // Only content changes reload. Renames, deletes and creations of the file are ignored.
            if ( ChangeType == WatcherChangeTypes.Changed )
            {
                // The reload runs on the watcher's thread, under the shared lock. A file that is
                // still half written can throw here, and that exception is not caught.
                LoadConfig();

                // The event is read twice, so a handler removed between the check and the call can
                // leave a null delegate. The catch below then swallows the NullReferenceException.
                if ( ConfigurationChanged != null )
                {
                    try
                    {
                        ConfigurationChanged();
                    }
                    catch
                    {
                        // Any exception from the event handlers is ignored.
                    }
                }
            }
        }

        public bool NodeExists( string sXPath )
        {
            return ( GetNode( sXPath ) != null );
        }


        /// <summary>
        /// Saves the configuration to the file specified in the constructor.
        /// </summary>
        public void Save()
        {
            lock ( m_syncroot )
            {
                // Without a file name, which happens when the object was built from a document or
                // an element, XmlTextWriter is given a null path and throws.
                Save( m_root, m_sConfigFile );
            }
        }

        /// <summary>
        /// Saves the configuration to the specified file.
        /// </summary>
        public void Save( string sConfigFile )
        {
            lock ( m_syncroot )
            {

                // The new name becomes the default for later Save() and for ConfigurationReference
                // fallbacks. It is not lower-cased or mapped.
                m_sConfigFile = sConfigFile;
                Save( m_root, m_sConfigFile );

                // If the file watcher is running, stop it and restart it
                if ( m_watcher != null && m_watcher.Enabled )
                {
                    StopWatcher();
                    StartWatcher();
                }
            }
        }

        /// <summary>
        /// Saves the element to the specified file. Copies the inner XML to the file preserving the formatting.
        /// </summary>
        /// <param name="elem">The element that is going to be saved. All it's inner XML including sub-elements will be saved to the file.</param>
        /// <param name="sFile">The file that will contain the saved XML</param>
        protected static void Save( XmlElement elem, string sFile )
        {
            XmlDocument doc = new XmlDocument();
            // Saves a copy of the element as a fresh document. Only the element is written, and
            // the XML declaration or siblings of the original document are lost.
            doc.LoadXml( elem.OuterXml );

            XmlTextWriter writer = null;
            try
            {
                // new UTF8Encoding() writes no byte order mark.
                writer = new XmlTextWriter( sFile, new UTF8Encoding() );
                writer.Namespaces = true;
                writer.Formatting = Formatting.Indented;
                writer.Indentation = 4;
                writer.IndentChar = ' ';
                doc.Save( writer );
            }
            finally
            {
                // If the writer constructor throws, writer is still null and Close throws a
                // NullReferenceException that hides the original error.
                writer.Close();
            }
        }

        /// <summary>
        /// Set the value of a name-value configuration pair.
        /// Name-value pair must be the parent of the element specified by the xpath.
        /// </summary>
        /// <param name="sXpath">The xpath for the XML element containing the value (child of name-value element)</param>
        /// <param name="pair">The name-value pair</param>
        public void SetNameValuePair( string sXpath, NameValuePair pair )
        {
            SetNameValuePair( sXpath, pair.Name, pair.Value );
        }

        /// <summary>
        /// Set the value of a name-value configuration pair.
        /// Name-value pair must be the parent of the element specified by the xpath.
        /// </summary>
        /// <param name="sXpath">The xpath for the XML element containing the value (child of name-value element)</param>
        /// <param name="sParameterName">The name of the pair</param>
        /// <param name="sValue">The value of the pair</param>
        public void SetNameValuePair( string sXpath, string sParameterName, string sValue )
        {
            lock ( m_syncroot )
            {
                XmlNode node = GetNode( sXpath );
                // A missing node also fails here, because null is not an XmlElement.
                if ( node is XmlElement == false )
                    throw new ArgumentException( "XML Node must be an XML element", sXpath );

                XmlElement name_value_elem = node as XmlElement;

                if ( name_value_elem.HasAttribute( tag.crypto_key_ref ) )
                {
                    Cryptographer crypto = new Cryptographer( ( ICryptoProvider ) m_CryptoProviders[ name_value_elem.GetAttribute( tag.crypto_key_ref ) ] );
                    string sCryptoValue = crypto.EncryptToBase64Text( sValue );
                    // The existing content is cleared first, as in SetStringValue.
                    node.InnerText = string.Empty;
                    node.AppendChild( CData( sCryptoValue ) );
                }
                else
                {
                    node.InnerText = string.Empty;
                    node.AppendChild( CData( sValue ) );
                }

                (name_value_elem.SelectSingleNode("@id")).InnerText = sParameterName;
            }
        }

        /// <summary>
        /// Set the new value for the XML element specified by the XPath.
        /// </summary>
        /// <param name="sXpath">The XPath for the XML element containing the new value</param>
        /// <param name="sValue">The new value for the XML element</param>
        public void SetString( string sXpath, string sValue )
        {
            lock ( m_syncroot )
            {
                XmlNode node = GetNode( sXpath );
                if ( node == null )
                    throw new ArgumentException( "The node with the XPath: " + sXpath + " not found" );

                // Elements have their content replaced. For other node types, such as attributes
                // and text nodes, the value is replaced.
                SetStringValue( node, sValue );
            }
        }

        /// <summary>
        /// Set the value of a string array at the XPath.
        /// Each string in the array is written to an XML element <value></value>.
        /// All old values are deleted.
        /// </summary>
        /// <param name="sXPathArrayXmlElement">The XPath to the parent element of the value elements</param>
        /// <param name="values">The string array containing the new values</param>
        public void SetStringArray( string sXPathArrayXmlElement, string[] values )
        {
            SetStringArray( sXPathArrayXmlElement, "value", values );
        }

        /// <summary>
        /// Set the value of a string array (each string is written to an XmlElement value_name) at the XPath.
        /// All old value_name elements are deleted.
        /// </summary>
        /// <param name="sXPathArrayXmlElement">The XPath to the parent element of the value elements</param>
        /// <param name="sValueName">The name of the element containing each item of the string array</param>
        /// <param name="values">The string array containing the new values</param>
        public void SetStringArray( string sXPathArrayXmlElement, string sValueName, string[] values )
        {
            lock ( m_syncroot )
            {
                XmlElement parent = GetNode( sXPathArrayXmlElement ) as XmlElement;
                if ( parent == null )
                    throw new ArgumentException( "XML Element with the specified path not found", sXPathArrayXmlElement );

                // delete all existing value elements
                foreach ( XmlNode deletenode in parent.SelectNodes( sValueName ) )
                {
                    parent.RemoveChild( deletenode );
                }

                // Set the new values from the array
                Cryptographer crypto = null;
                // Encryption follows the array element's own crypto_key_ref, as written by
                // AddStringArray. An empty attribute means plain text.
                string sCryptoKeyRef = parent.GetAttribute( "crypto_key_ref" );
                if ( !string.IsNullOrEmpty( sCryptoKeyRef ) ) // Encrypt the value 
                {
                    crypto = new Cryptographer( ( ICryptoProvider ) m_CryptoProviders[ sCryptoKeyRef ] );
                }

                XmlDocument doc = m_root.SelectSingleNode( "/" ) as XmlDocument;
                foreach ( string eachValue in values )
                {
                    XmlElement valueelem = doc.CreateElement( sValueName );
                    parent.AppendChild( valueelem );
                    if ( crypto != null ) // Encrypt the value 
                    {
                        valueelem.SetAttribute( tag.crypto_key_ref, sCryptoKeyRef );
                        valueelem.AppendChild( CData( crypto.EncryptToBase64Text( eachValue ) ) );
                    }
                    else
                    {
                        valueelem.AppendChild( CData( eachValue ) );
                    }                        
                }
            }
        }

        /// <summary>
        /// Set or reset an XML attribute to the specified XML element
        /// </summary>
        /// <param name="elem">The XML element for which to set the XML attribute</param>
        /// <param name="sName">The name attribute</param>
        /// <param name="sValue">The value of the attribute</param>
        public void SetStringAttribute( XmlElement elem, string sName, string sValue )
        {
            lock ( m_syncroot )
            {
                elem.SetAttribute( sName, sValue );
            }
        }

        /// <summary>
        /// Set the value of the XML node. Encrypted elements get the encrypted value,
        /// other elements have their content replaced.
        /// </summary>
        /// <param name="node">The node for which to set the value</param>
        /// <param name="sValue">The value to set for the XML node</param>
        public void SetStringValue( XmlNode node, string sValue )
        {
            lock ( m_syncroot )
            {
                if ( node is XmlElement )
                {
                    XmlElement elem = ( XmlElement ) node;
                    if ( elem.HasAttribute( tag.crypto_key_ref ) )
                    {
                        Cryptographer crypto = new Cryptographer( ( ICryptoProvider ) m_CryptoProviders[ elem.GetAttribute( tag.crypto_key_ref ) ] );
                        string sCryptoValue = crypto.EncryptToBase64Text( sValue );
                        // Clearing InnerText first removes the old text and any child elements, so
                        // the element holds only the new value.
                        node.InnerText = string.Empty;
                        node.AppendChild( CData( sCryptoValue ) );
                    }
                    else
                    {
                        node.InnerText = string.Empty;
                        node.AppendChild( CData( sValue ) );
                    }
                }
                else
                {
                    // Attributes and text nodes take the new value directly.
                    node.Value = sValue;
                }
            }
        }


        /// <summary>
        /// Start the file watcher to monitor the configuruation file for changes.
        /// Use the StopWatcher and StartWatcher methods of the XmlConfig to restart the watcher.
        /// </summary>
        public void StartWatcher()
        {
            lock ( m_syncroot )
            {
                // Any earlier watcher is disposed first, so calling Start twice never leaves two
                // watchers firing.
                StopWatcher();
                // The watcher uses the current m_sConfigFile, which is null for configurations
                // built from a document or an element.
                m_watcher = new FileWatcher( m_sConfigFile );
                m_watcher.FileChanged += new FileWatcher.FileChangedHandler( m_watcher_FileChanged );
            }
        }

        /// <summary>
        /// Stop the file watcher after the last call to the start watcher
        /// </summary>
        public void StopWatcher()
        {
            lock ( m_syncroot )
            {
                if ( m_watcher != null )
                {
                    m_watcher.Dispose();
                    m_watcher = null;
                }
            }
        }

        /// <summary>
        /// Gets the currently specified log proxy. Gets ZeroLogProxy by default.
        /// </summary>
        public ILogProxy LogProxy
        {
            get
            {
                return m_LogProxy;
            }
            set
            {
                // The logger is never null, because the field starts as a ZeroLogProxy and null is
                // rejected.
                if ( value == null )
                    throw new ArgumentException( "LogProxy cannot be set to null. Use ZeroLogProxy if logging is not needed" );

                m_LogProxy = value;
            }
        }

        /// <summary>
        /// The configuration file specified in the constructor.
        /// </summary>
        public string ConfigFile
        {
            get
            {
                // Returns "" and never null, so callers can compare with string.Empty.
                if ( m_sConfigFile != null )
                    return m_sConfigFile;
                else
                    return string.Empty;
            }
        }

        /// <summary>
        /// The configuration object factory that creates configuration objects
        /// from configuration XML files.
        /// </summary>
        public IConfigurationObjectFactory ConfigFactory
        {
            set
            {
                m_configfact = value;
            }
            get
            {
                return m_configfact;
            }
        }
        /// <summary>
        /// Xml configuration file tags
        /// </summary>
        public abstract class tag
        {
            /// <summary>
            /// ID attribute
            /// </summary>
            public const string id = "id";

            /// <summary>
            /// Key XML element
            /// </summary>
            public const string key = "key";

            /// <summary>
            /// Value XML element
            /// </summary>
            public const string value = "value";

            /// <summary>
            /// Cryptographic key XML element
            /// </summary>
            public const string cryptokey = "//crypto_keys/key";

            /// <summary>
            /// XML attribute - cryptographic algorithm for an XML element
            /// </summary>
            public const string algorithm = "algorithm";

            /// <summary>
            /// Cryptographic algorithm Rijndael
            /// </summary>
            public const string rijndael = "rijndael";

            /// <summary>
            /// Type of the cryptographic key XML attribute
            /// </summary>
            public const string type = "type";

            /// <summary>
            /// Cryptographic key type "file"
            /// </summary>
            public const string file = "file";

            /// <summary>
            /// XML attribute for the requested data type of the configuration parameter
            /// </summary>
            public const string datatype = "datatype";

            /// <summary>
            /// XML attribute for the id of the cryptographic reference to encrypt and decrypt the associated value
            /// </summary>
            public const string crypto_key_ref = "crypto_key_ref";
        }

        #region Private
        /// <summary>
        /// Synchronization object for access to the configuration
        /// </summary>
        protected static object m_syncroot = new object();
        /// <summary>
        /// Any value containing one of these characters is written as CDATA by CData and CDataXml.
        /// The list includes '/', which does not need escaping in XML.
        /// </summary>
        protected static readonly char[] xml_illegal_chars = { '<', '>', '&', '"', '\'', '/' };
        protected XmlElement m_root;
        protected string m_sConfigFile;
        protected FileWatcher m_watcher;
        /// <summary>
        /// Maps a key id to an ICryptoProvider. The Hashtable returns null for an id that is not
        /// there.
        /// </summary>
        protected Hashtable m_CryptoProviders = new Hashtable();
        protected IConfigurationObjectFactory m_configfact = new DefaultConfigurationFactory();
        protected ILogProxy m_LogProxy = new ZeroLogProxy();
        #endregion
    }
}
