/*
 * Serializes a reportable object tree into a QC XML file. saveQcData gets QcClass info for the
 * root's type by reflection through QcAttributeCollector and caches it. It writes the root element
 * with run details, the enum names, meta and values, then calls processChildren, which walks the
 * child objects recursively with the same cache and raises ChildProcessed for each. Output goes
 * through XmlWriterStrategy to a temp file that is renamed to its final extension once written.
 * Each save helper writes one element and must be called while the root element is open.
 */
namespace QualityControl.QCWriter
{
    using CryptoStream_NS;
    using EnvironmentVariables;
    using MessageLoggerNS;
    using ProteomicsTools.Data;
    using QualityControl.QCWriter.Xml;
    using ReportableInterface;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    public class QcWriter
    {
        /// <summary>
        /// QcUpdater passes the same pair to CryptoReader and CryptoWriter when it reads and writes
        /// qc files, so both sides have to use the same values.
        /// </summary>
        internal static readonly int SEED1 = 876719;
        internal static readonly int SEED2 = 165818;
        /// <summary>
        /// With this false, files are saved with the compressed qcc extension and XmlWriterStrategy
        /// is told not to encrypt.
        /// </summary>
        internal static readonly bool USE_ENCRYPTION = false;

        private SoftwareVersionType myVersion;
        private string repositoryPath;

        public event EventHandler<Object> ChildProcessed;

        /// <summary>
        /// Maps each reportable type to its QcClass info. It is built for one root and reused by
        /// processChildren for every child lookup.
        /// </summary>
        private Dictionary<Type, QcClass> qcInfo;

        public QcWriter(SoftwareVersionType softwareVersion, string path)
        {
            this.myVersion = softwareVersion;
            this.repositoryPath = path;
        }

        /// <summary>
        /// Writes to a temp file first and renames it only on success, so a partly written file
        /// never carries the final extension. It returns true once the file is saved and rethrows
        /// on error after deleting the temp file.
        /// </summary>
        public bool saveQcData(object root, string fileName, string runName, MethodType telvotroMethodType, string userTag, DateTime acquisitionDate, Type qcEnum, string experimentName)
        {
            // For example, a repository path R and an experiment E give the folder "R/E", which is
            // created on first use.
            string directory = repositoryPath + "/" + experimentName;
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            // A fileName "run1" is written as "run1.tmp" and renamed to "run1.qcc" at the end.
            string tmpFileName = fileName + "." + QCXMLTags.TEMP_QC_FILE_EXTENSION;
            string tmpFile = directory + "/" + tmpFileName;

            IXmlWriteStrategy writer = null;

            try
            {
                string extension = USE_ENCRYPTION ? QCXMLTags.ENCRYPTED_QC_FILE_EXTENSION : QCXMLTags.COMPRESSED_QC_FILE_EXTENSION;
                writer = new XmlWriterStrategy(directory, tmpFileName, USE_ENCRYPTION);
                // Reflection results are cached and collected again when a root of another type
                // is not found in the cached map.
                if (qcInfo == null || !qcInfo.ContainsKey(root.GetType()))
                {
                    qcInfo = getQcAttributes(root);
                }

                // A type absent from the freshly built map leaves info null.
                QcClass info = null;
                qcInfo.TryGetValue(root.GetType(), out info);

                // If the root has no info, or is hidden for FILE_QC or for this version, no
                // document content is written, but the writer is still closed and the file
                // renamed.
                if (info != null && ReportableInterfaceHandler.showInReport(root, ReportableConsumer.FILE_QC) && ReportableInterfaceHandler.isVisibleInCurrentVersion(root, (int)myVersion, ReportableConsumer.FILE_QC))
                {
                    writer.startDocument();
                    string id = ReportableInterfaceHandler.getId(root, ReportableConsumer.FILE_QC);

                    writer.openNewElement(info.QcName);
                    writer.writeAttribute(QCXMLTags.VALUE_TAG_ID_ATTRIBUTE, id);

                    var metaValues = info.getCurrentObjectsReportableMeta(root);

                    // Run details follow the id in a fixed order: usertag, runname, methodtype,
                    // acquisitiondate, analysisdate, enum and meta, then the values and child
                    // elements, all inside the root element.
                    saveUserTag(writer, userTag);
                    saveRunName(writer, runName);
                    saveMethodType(writer, telvotroMethodType);
                    saveRunAcquisitionDate(writer, acquisitionDate.ToString());
                    // The analysis date is the time of saving, not a value passed in.
                    saveRunAnalysisDate(writer, DateTime.Now.ToString());
                    saveQcEnum(writer, qcEnum);
                    saveMeta(writer, metaValues);
                    // userSelection starts null and is passed by ref; this code does not use what
                    // comes back.
                    HashSet<string> userSelection = null;
                    var qcValues = info.getCurrentObjectsReportableValues(root, ref userSelection);
                    saveData(writer, qcValues);
                    processChildren(writer, root);

                    writer.closeCurrentElement();
                    writer.endDocument();
                }

                writer.close();
                File.Move(tmpFile, tmpFile.Replace("." + QCXMLTags.TEMP_QC_FILE_EXTENSION, "." + extension));
            }
            catch (Exception e)
            {
                // The error is logged and the writer closed so the temp file can be deleted, then
                // the exception is rethrown to the caller.
                MessageLogger.getInstance().logLine(e.Message, ErrorLevel.ERROR, MessageType.GENERAL, e);

                if (writer != null)
                {
                    writer.close();
                }

                if (File.Exists(tmpFile))
                {
                    File.Delete(tmpFile);
                }
                
                throw e;
            }

            return true;
        }

        private string finalize(string file, bool encrypt)
        {
            string extension = encrypt ? QCXMLTags.ENCRYPTED_QC_FILE_EXTENSION : QCXMLTags.COMPRESSED_QC_FILE_EXTENSION;
            string finalFile = FileUtil.ReplaceFileExtension(file, extension);
            File.Move(file, finalFile);
            return finalFile;
        }

        /// <summary>
        /// The QcClass lookup uses each child's own type. Children without info
        /// are not written, but their own children are still searched.
        /// </summary>
        private Object processChildren(IXmlWriteStrategy xmlWriter, object root)
        {
            // Only a List<object> result is walked; any other collection type, or null, means no
            // children.
            var childObjects = ReportableInterfaceHandler.getChildObjects(root, ReportableConsumer.FILE_QC);
            var childList = childObjects as List<object>;
            if (childList != null && childList.Count > 0)
            {
                foreach (object child in childList)
                {
                    QcClass info = null;
                    qcInfo.TryGetValue(child.GetType(), out info);
                    if (info != null)
                    {
                        if (ReportableInterfaceHandler.showInReport(child, ReportableConsumer.FILE_QC) && ReportableInterfaceHandler.isVisibleInCurrentVersion(child, (int)this.myVersion, ReportableConsumer.FILE_QC))
                        {
                            string id = ReportableInterfaceHandler.getId(child, ReportableConsumer.FILE_QC);
                            // A child with a null id is not written, and its own children are not
                            // searched either.
                            if (id != null)
                            {
                                // Child elements hold the id, meta and values but none of the run
                                // details.
                                xmlWriter.openNewElement(info.QcName);
                                xmlWriter.writeAttribute(QCXMLTags.VALUE_TAG_ID_ATTRIBUTE, id);

                                Dictionary<object, object> metaValues = info.getCurrentObjectsReportableMeta(child);
                                this.saveMeta(xmlWriter, metaValues);

                                HashSet<string> userSelection = null;
                                Dictionary<object, object> qcValues = info.getCurrentObjectsReportableValues(child, ref userSelection);
                                this.saveData(xmlWriter, qcValues);

                                // Nested children are written inside this child's element because
                                // the recursion happens before the element is closed.
                                processChildren(xmlWriter, child);

                                xmlWriter.closeCurrentElement();
                            }
                        }
                    }
                    else
                    {
                        processChildren(xmlWriter, child);
                    }

                    // Raised for every child in the list, whether it was written, skipped or only
                    // searched.
                    this.OnChildProcessed(child);
                }
            }

            // The return value is always null.
            return null;
        }

        private void OnChildProcessed(Object child)
        {
            if (this.ChildProcessed != null)
            {
                ChildProcessed(this, child);
            }
        }

        /// <summary>
        /// Collects every QcClass from the root's assembly, then keeps the entries that apply to
        /// this root and version.
        /// </summary>
        private Dictionary<Type, QcClass> getQcAttributes(object root)
        {
            List<QcClass> reflectedClasses = Reflection.QcAttributeCollector.getReflectedClasses(root);
            return Reflection.QcAttributeCollector.getVersionSpecificQcInfo(root, reflectedClasses, myVersion);
        }

        private void saveUserTag(IXmlWriteStrategy writer, string userTag)
        {
            writer.openNewElement(QCXMLTags.USERTAG_ELEMENT_NAME);
            writer.writeValue(userTag);
            writer.closeCurrentElement();
        }

        private void saveRunAcquisitionDate(IXmlWriteStrategy writer, string acquisitionDate)
        {
            writer.openNewElement(QCXMLTags.ACQUISITIONDATE_ELEMENT_NAME);
            writer.writeValue(acquisitionDate);
            writer.closeCurrentElement();
        }

        private void saveRunAnalysisDate(IXmlWriteStrategy writer, string analysisDate)
        {
            writer.openNewElement(QCXMLTags.ANALYSISDATE_ELEMENT_NAME);
            writer.writeValue(analysisDate);
            writer.closeCurrentElement();
        }

        private void saveRunName(IXmlWriteStrategy writer, string runName)
        {
            writer.openNewElement(QCXMLTags.RUNNAME_ELEMENT_NAME);
            writer.writeValue(runName);
            writer.closeCurrentElement();
        }

        private void saveMethodType(IXmlWriteStrategy writer, MethodType methodType)
        {
            writer.openNewElement(QCXMLTags.METHOD_TYPE_ELEMENT_NAME);
            writer.writeValue(methodType.ToString());
            writer.closeCurrentElement();
        }

        private void saveQcEnum(IXmlWriteStrategy writer, Type qcEnum)
        {
            string values = null;
            // Enum names are joined with '|'. For example, A, B and C become "A|B|C". An empty
            // enum writes a null value. Position i names value i, so aliases are left out.
            string[] strs = Enum.GetValues(qcEnum).Cast<Enum>().Distinct().Select(e => e.ToString()).ToArray();
            for (int i = 0; i < strs.Length; i++)
            {
                if (values == null)
                {
                    values = strs[i];
                }
                else
                {
                    values = values + "|" + strs[i];
                }
            }
            // The enum element is written even when the enum has no values.
            writer.openNewElement(QCXMLTags.QCENUM_TAG_ELEMENT_NAME);
            writer.writeValue(values);
            writer.closeCurrentElement();
        }

        /// <summary>
        /// The meta element is written even when metaValues is empty. Each pair becomes a v element
        /// with the key as its id and the value's text.
        /// </summary>
        private void saveMeta(IXmlWriteStrategy writer, Dictionary<Object, Object> metaValues)
        {
            writer.openNewElement(QCXMLTags.META_TAG_ELEMENT_NAME);
            foreach (KeyValuePair<Object, Object> pair in metaValues)
            {
                writer.openNewElement(QCXMLTags.VALUE_TAG_ELEMENT_NAME);
                writer.writeAttribute(QCXMLTags.VALUE_TAG_ID_ATTRIBUTE, pair.Key.ToString());
                writer.writeValue(pair.Value.ToString());
                writer.closeCurrentElement();
            }
            writer.closeCurrentElement();
        }

        private void saveData(IXmlWriteStrategy writer, Dictionary<Object, Object> qcValues)
        {
            // Values are written directly under the current element with no wrapper, one v element
            // per pair. For example, a float[] {1, 2.5} is written as "1|2.5".
            foreach(KeyValuePair<Object,Object> pair in qcValues)
            {
                writer.openNewElement(QCXMLTags.VALUE_TAG_ELEMENT_NAME);
                writer.writeAttribute(QCXMLTags.VALUE_TAG_ID_ATTRIBUTE, pair.Key.ToString());
                // A collection value is written as its items joined with '|', the way QCReader
                // reads nested values.
                writer.writeValue(pair.Value is IEnumerable && !(pair.Value is string) ? String.Join("|", ((IEnumerable)pair.Value).Cast<object>()) : pair.Value.ToString());
                writer.closeCurrentElement();
            }
        }
    }
}
