/*
 * Looks up string resources by tag and version in an XmlConfig that is either loaded from a
 * definitions file or, in XmlInlineDefinitions, parsed from an XML string. The constructors set
 * the default version and create the XmlConfig only when the path is non-null and the file exists;
 * otherwise m_defs stays null. Three indexers throw when m_defs is null, while the indexer that
 * takes a default value returns that default and reports it through the log proxy. LogProxy passes
 * its value on to the XmlConfig.
 */
using System;
using System.Xml;
using System.IO;


namespace Zalverex.QClick.Logging.Configuration
{
   /// <summary>
   /// This class reads an XMLDefinitions file describing a set of string resources
   /// </summary>
   public class XmlDefinitions
   {
      #region Instance Variables

      /// <summary>
      /// Null when no existing file was given; every indexer checks it before a lookup.
      /// </summary>
      protected XmlConfig        m_defs;
      protected string           m_sResourceVersion = "default";
      /// <summary>
      /// Never null: the LogProxy setter substitutes a new ZeroLogProxy for null, so the
      /// default-value indexer calls it without a check.
      /// </summary>
      protected ILogProxy        m_LogProxy = new ZeroLogProxy();
      #endregion

      #region Construction and Destruction (including Disposable implementation)

      public XmlDefinitions( string sXmlDefinitionsFile )
      {
         if ( null != sXmlDefinitionsFile && File.Exists( sXmlDefinitionsFile ) )
            m_defs = new XmlConfig( sXmlDefinitionsFile );
         else
            m_defs = null;
      }

      /// <param name="bWatchForChanges">Specifies whether the underlying file should continually be watched for changes</param>
      public XmlDefinitions( string sXmlDefinitionsFile, bool bWatchForChanges )
      {
         // Unlike the single-argument constructor, this one replaces "default" with an empty
         // string, so the one-argument indexer looks up the empty version.
         m_sResourceVersion = string.Empty;
         if ( null != sXmlDefinitionsFile && File.Exists( sXmlDefinitionsFile ) )
            m_defs = new XmlConfig( sXmlDefinitionsFile, bWatchForChanges );
         else
            m_defs = null;
      }

      public XmlDefinitions( string sXmlDefinitionsFile, string sResourceVersion )
      {
         m_sResourceVersion = sResourceVersion;
         if ( null != sXmlDefinitionsFile && File.Exists( sXmlDefinitionsFile ) )
            m_defs = new XmlConfig( sXmlDefinitionsFile );
         else
            m_defs = null;
      }

      /// <param name="bWatchForChanges">Specifies whether the underlying file should continually be watched for changes</param>
      public XmlDefinitions( string sXmlDefinitionsFile, bool bWatchForChanges, string sResourceVersion )
      {
         m_sResourceVersion = sResourceVersion;
         if ( null != sXmlDefinitionsFile && File.Exists( sXmlDefinitionsFile ) )
            m_defs = new XmlConfig( sXmlDefinitionsFile, bWatchForChanges );
         else
            m_defs = null;
      }

      #endregion



      #region Public Vars
      /// <summary>
      /// Sets or returns current Log Proxy
      /// </summary>
      public ILogProxy LogProxy
      {
         get
         {
            return m_LogProxy;
         }
         set
         {
            if ( null == value )
               m_LogProxy = new ZeroLogProxy();
            else
               m_LogProxy = value;

            // The XmlConfig built by a constructor is not given m_LogProxy; it receives a proxy
            // only when LogProxy is assigned after construction.
            if ( null != m_defs )
               m_defs.LogProxy = m_LogProxy;
         }
      }
     
      #endregion


      #region Public Member Functions

      /// <summary>
      /// Looks up sTag under the version fixed at construction, for example "default" when only a
      /// file path was passed.
      /// </summary>
      public string this[ string sTag ]
      {
         get
         {
            if ( null == m_defs )
               throw new Exception( "No XML definition file was specified" );
            return m_defs.GetStringResource( sTag, m_sResourceVersion );
         }
      }

      public string this[ string sTag, string sResourceVersion ]
      {
         get
         {
            if ( null == m_defs )
               throw new Exception( "No XML definition file was specified" );
            return m_defs.GetStringResource( sTag, sResourceVersion );
         }
      }

      /// <summary>
      /// Never throws for a missing file or a failed lookup. For example, with no file, tag
      /// "Title", version "v1" and default "n/a", it logs a debug message naming all three and
      /// returns "n/a".
      /// </summary>
      public string this[ string sTag, string sResourceVersion, string sDefaultValue ]
      {
         get
         {
            if ( null != m_defs )
            {
               // Any exception from the lookup is caught and replaced by the default value, so a
               // missing tag and a lookup error give the same result.
               try
               {
                  return m_defs.GetStringResource( sTag, sResourceVersion, sDefaultValue );
               }
               catch ( Exception )
               {
                  m_LogProxy.WriteDebugMessage( string.Format( "String resource value for RESOURCE_ID {0} and VERSION {1} is: {2}",
                     sTag, sResourceVersion, sDefaultValue ), new Location( Location.Here ) );
                  return sDefaultValue;
               }
            }
            else
            {
               m_LogProxy.WriteDebugMessage( string.Format( "String resource value for RESOURCE_ID {0} and VERSION {1} is: {2}",
                  sTag, sResourceVersion, sDefaultValue ), new Location( Location.Here ) );
               return sDefaultValue;
            }
         }
      }

      /// <summary>
      /// Passes args to the XmlConfig lookup along with the tag and version, and throws like the
      /// two-argument indexer when no file was loaded.
      /// </summary>
      public string this[ string sTag, string sResourceVersion, object[] args ]
      {
         get
         {
            if ( null == m_defs )
               throw new Exception( "No XML definition file was specified" );
            return m_defs.GetStringResource( sTag, sResourceVersion, args );
         }
      }

      #endregion
   }
   
   /// <summary>
   /// This class is used for testing purposes where we want to inline XML into
   /// a ZALVEREX.QCLICK.Logging application.  It has exactly the same constructor signature
   /// as XMLDefinitions so that it can be substituted anywhere an XMLDefinitions
   /// or XMLInlineDefinitions object may be used
   /// </summary>
   public class XmlInlineDefinitions : XmlDefinitions
   {
      #region Construction and Destruction (including Disposable implementation)

      /// <summary>
      /// base(null) leaves m_defs null and the version "default". The body then parses sXml,
      /// throwing XmlException if it is malformed, and builds the XmlConfig from the root element,
      /// so there is no file to watch.
      /// </summary>
      public XmlInlineDefinitions( string sXml ) : base( null )
      {
         XmlDocument doc = new XmlDocument();
         doc.LoadXml( sXml );
         m_defs = new XmlConfig( doc.DocumentElement );
      }

      public XmlInlineDefinitions( string sXml, string sResourceVersion ) : base( null, sResourceVersion )
      {
         m_sResourceVersion = sResourceVersion;
         XmlDocument doc = new XmlDocument();
         doc.LoadXml( sXml );
         m_defs = new XmlConfig( doc.DocumentElement );
      }

      #endregion

   }
}
