/*
 * Names the XML elements and attributes of a saved QC file and the extensions a QC file can carry.
 * QcWriter writes under the tmp extension and then renames the file to qc or qcc, and QcUpdater
 * picks its reader by these extensions.
 */
namespace QualityControl.QCWriter
{
    public class QCXMLTags
    {
        public static readonly string VALUE_TAG_ID_ATTRIBUTE = "id";
        public static readonly string VALUE_TAG_ELEMENT_NAME = "v";
        public static readonly string META_TAG_ELEMENT_NAME = "meta";
        public static readonly string QCENUM_TAG_ELEMENT_NAME = "enum";

        public static readonly string QC_FILE_EXTENSION = "xml";
        public static readonly string TEMP_QC_FILE_EXTENSION = "tmp";
        public static readonly string ENCRYPTED_QC_FILE_EXTENSION = "qc";
        public static readonly string COMPRESSED_QC_FILE_EXTENSION = "qcc";

        public static readonly string USERTAG_ELEMENT_NAME = "usertag";
        public static readonly string RUNNAME_ELEMENT_NAME = "runname";
        public static readonly string METHOD_TYPE_ELEMENT_NAME = "methodtype";
        public static readonly string ACQUISITIONDATE_ELEMENT_NAME = "acquisitiondate";
        public static readonly string ANALYSISDATE_ELEMENT_NAME = "analysisdate";
    }
}
