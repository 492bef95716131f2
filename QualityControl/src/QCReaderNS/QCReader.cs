/*
 * Reads QC history XML files and pulls out run metadata, per-assay value tables, or float series
 * for requested QC value keys. A file may be plain, gzip-compressed or encrypted, chosen by its
 * extension. Each reader streams the XML once with a forward-only XmlReader. When an "enum"
 * element appears, it records the key order the file was written with, and getNewIndex then maps
 * each later "v" element's numeric id to the index that key has now in QCManager. Values go
 * through addData, which also splits pipe-joined lists. Most public methods catch read errors and
 * return null or whatever was gathered so far.
 */
using System;
using System.IO;
using System.Xml;
using QualityControl.QcPanels;
using System.Collections.Generic;
using ProteomicsTools.Data;
using System.Linq;
using QualityControl.GUI.PlotElements.PlotFilter;
using QualityControl.QCWriter;
using EnvironmentVariables;
using System.IO.Compression;

//
// QCReader allows the importation of the new QCHistory Files
//Legacy support
//for backwards compatibility.
//

namespace QualityControl.QCReaderNS
{
    public class QCReader
    {
        private string qcDirectory;

        public QCReader(string qcDirectory)
        {
            this.qcDirectory = qcDirectory;
        }

        public QCReader()
        {
            
        }

        /// <summary>
        /// Picks the stream by file extension: the encrypted extension goes through CryptoReader
        /// with QcWriter's SEED1 and SEED2, the compressed extension through a GZip decompressing
        /// stream, and any other file is read as plain text. CloseInput makes closing the returned
        /// XmlReader also close the streams beneath it, so callers only close the XmlReader.
        /// </summary>
        private static XmlReader getXMLReader(String file)
        {
            FileInfo f = new FileInfo(file);
            StreamReader reader = null;
            XmlReader xmlReader = null;
            try
            {
                if (f.Extension.Equals("." + QCXMLTags.ENCRYPTED_QC_FILE_EXTENSION, StringComparison.OrdinalIgnoreCase))
                    reader = CryptoStream_NS.CryptoReader.getCryptoStreamReader(QcWriter.SEED1, QcWriter.SEED2, new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read), true);
                else if (f.Extension.Equals("." + QCXMLTags.COMPRESSED_QC_FILE_EXTENSION, StringComparison.OrdinalIgnoreCase))
                    reader =  new StreamReader(new GZipStream(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read), CompressionMode.Decompress));
                else
                    reader = new StreamReader(file);
                System.Xml.XmlReaderSettings Settings = new System.Xml.XmlReaderSettings();
                Settings.CloseInput = true;
                xmlReader = System.Xml.XmlReader.Create(reader, Settings);
             }
            catch(Exception e)
            {
                // Releases the opened StreamReader when the failure came after it was made, for
                // example inside XmlReader.Create.
                if (reader != null) reader.Close();
                // If opening fails, the file is left on disk and the exception is rethrown.
                throw e;
            }
            return xmlReader;
        }

        public List<QcKitPeptide> getQcPeptides(string s)
        {
            XmlReader reader = XmlReader.Create(new StringReader(s));
            List<QcKitPeptide> retValue = new List<QcKitPeptide>();
            Dictionary<string, string> val = new Dictionary<string, string>();
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element: // The node is an element.
                        // The attribute loop leaves the reader on an attribute; the next Read
                        // still moves on from the element as usual.
                        int attributeCount = reader.AttributeCount;
                        string p = null;
                        string pmid = null;
                        bool selected = false;
                        // Leftover attributes are gathered per element, so the map must be emptied
                        // before each new element.
                        val.Clear();
                        for (int i = 0; i < attributeCount; i++)
                        {
                            reader.MoveToAttribute(i);
                            string name = reader.Name;
                            string value = reader.Value;
                            // Attribute names are compared case-sensitively against the
                            // QcKitPeptide keys.
                            if (name.Equals(QcKitPeptide.CMID_CHARGE_ATTRIBUTE_KEY.ToString()))
                            {
                                p = value;
                            }
                            else if (name.Equals(QcKitPeptide.SELECTED_ATTRIBUTE_KEY.ToString()))
                            {
                                // Selected accepts anything bool.TryParse understands, such as
                                // "True" or "false", plus the literal "On". Any other text leaves
                                // the peptide unselected.
                                if (!bool.TryParse(value, out selected))
                                {
                                    if (value.Equals("On"))
                                        selected = true;
                                }
                            }
                            else if (name.Equals(QcKitPeptide.EXTERNAL_ID_ATTRIBUTE_KEY.ToString()))
                            {
                                pmid = value;
                            }
                            else
                            {
                                // Any other attribute is kept and later stored as a user column of
                                // the peptide.
                                val[name] = value;
                            }
                        }
                        if (p != null)
                        {
                            QcKitPeptide peptide = new QcKitPeptide(p, selected);
                            foreach (KeyValuePair<string, string> kvp in val)
                            {
                                // Each added key is recorded in the peptide's user columns, which
                                // export writes back as attributes.
                                peptide.tryAddAttribute(kvp.Key, kvp.Value);
                            }
                            //after adding the user defined updated! dont need to specify the attributes
                            if (pmid != null)
                            {
                                // MID is applied after the user columns and through addPmid, so it
                                // is not recorded as a user column.
                                peptide.addPmid(pmid);
                            }
                            retValue.Add(peptide);
                        }
                        
                        break;
                    case XmlNodeType.EndElement: //Display the end of the element.
                        break;
                }
            }
            return retValue;
        }

        /// <summary>
        /// Returns the simple values of the given ids in the file.
        /// </summary>
        /// <param name="ids">Ids to retrieve</param>
        /// <param name="file">File</param>
        /// <returns>Ordered Dictionary Enum=> float[] per Measurment</returns>
        public Dictionary<Enum, float[]> getSimpleRunValuesByID(Enum[] ids, string file, bool allowNAN = false)
        {
            XmlReader reader = null;
            Dictionary<Enum, float[]> simpleValues = null;
            try
            {
                reader = getXMLReader(file);

                // Per-key lists grow while reading and are only turned into arrays at the end.
                Dictionary<Enum, List<float>> parsedSimpleValues = new Dictionary<Enum, List<float>>();
                Dictionary<String, Enum> idStringList = new Dictionary<string, Enum>();

                //doublicate removal maybe needed!? maybe not because its intern!
                for (int idKeyCounter = 0; idKeyCounter < ids.Length; idKeyCounter++)
                {
                    // Maps the current numeric index of each requested key, as text, to the key
                    // itself, so "v" ids can be looked up after remapping. Requesting the same key
                    // twice just rewrites the same entry.
                    idStringList[QCManager.getInstance().getQCEnumIndex(ids[idKeyCounter]).ToString()] = ids[idKeyCounter];
                }

                // Stays null until an "enum" element is read; until then, "v" ids are taken as
                // current indices unchanged.
                Enum[] oldIndex = null;
                // Values are kept only after a "Run" element has been opened. A requested "v"
                // before it still creates an entry for its key, which ends up as an empty array.
                bool data = false;
                while (reader.Read())
                {

                    XmlNodeType nType = reader.NodeType;

                    if (nType == XmlNodeType.Element)
                    {
                        if (reader.Name.Equals("v"))
                        {
                            //has matching old order number
                            string order = reader.GetAttribute("id");

                            order = getNewIndex(order, oldIndex);

                            if (idStringList.ContainsKey(order))
                            {
                                if (!parsedSimpleValues.ContainsKey(idStringList[order]))
                                    parsedSimpleValues[idStringList[order]] = new List<float>();

                                // Moves onto the element's text node so that reader.Value holds
                                // the stored value; the outer loop then continues from there.
                                reader.Read();

                                //only read the value if observed!
                                if (data)
                                    addData(reader.Value, parsedSimpleValues[idStringList[order]], allowNAN);
                            }
                        }
                        else if (reader.Name.Equals("Run"))
                        {
                            // Opening a Run switches collection on for the rest of the file;
                            // nothing switches it back off.
                            data = true;
                        }
                        else if (reader.Name.Equals("enum"))
                        {
                            oldIndex = initEnumDictionary(reader);
                        }
                    }
                }

                // Keys never seen in the file are absent from the result rather than mapped to
                // empty arrays.
                simpleValues = new Dictionary<Enum, float[]>();
                foreach (KeyValuePair<Enum, List<float>> kvp in parsedSimpleValues)
                {
                    simpleValues[kvp.Key] = kvp.Value.ToArray();
                }
            }
            catch
            {

            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
            // Still null when opening or parsing threw, because the result is only built after the
            // whole file was read.
            return simpleValues;
        }


        /// <summary>
        /// Returns the simple values of the given ids in the file.
        /// </summary>
        /// <param name="ids">Ids to retrieve</param>
        /// <param name="file">File</param>
        /// <returns>Ordered Dictionary Enum=> float[] per Measurment</returns>
        public Dictionary<Enum, float[]> getSimpleValuesByID(Enum[] ids, string file, Dictionary<string, QcKitPeptide> qcKitPeptides, PlotQcAssayValueFilter[] plotFilter = null, Dictionary<string, string> kitMetaFilter = null, bool allowNAN = false)
        {
            XmlReader reader = null;
            Dictionary<Enum, float[]> simpleValues = null;
            // Holds the QcAssay ids the kit filter allows. Null lets every assay pass, while an
            // empty set lets none pass.
            HashSet<string> stripIdFilter = new HashSet<string>();
            try
            {
                reader = getXMLReader(file);

                Dictionary<Enum, List<float>> parsedSimpleValues = new Dictionary<Enum, List<float>>();
                Dictionary<String, Enum> idStringList = new Dictionary<string, Enum>();

                //doublicate removal maybe needed!? maybe not because its intern!
                for (int idKeyCounter = 0; idKeyCounter < ids.Length; idKeyCounter++)
                {
                    // Builds the same key-to-current-index map as getSimpleRunValuesByID.
                    idStringList[QCManager.getInstance().getQCEnumIndex(ids[idKeyCounter]).ToString()] = ids[idKeyCounter];
                }

                //create requested filter 
                Dictionary<String, List<PlotQcAssayValueFilter>> valueFilter = new Dictionary<string, List<PlotQcAssayValueFilter>>();
                // Groups value filters by the current index of the key they test, so several
                // filters on one key all apply (see simpleParseQCAssayEntry).
                for (int i = 0; plotFilter != null && i < plotFilter.Length; i++)
                {
                    string key = QCManager.getInstance().getQCEnumIndex( plotFilter[i].qcValue).ToString();
                    if ( ! valueFilter.ContainsKey(key ))
                        valueFilter[key] = new List<PlotQcAssayValueFilter>();
                    
                    valueFilter[key].Add(plotFilter[i]);
                }

                //create requested kit filter
                if (qcKitPeptides != null)
                {
                    // A kit peptide is allowed only if every kitMetaFilter key exists among its
                    // attributes and that value's text equals the filter text, ignoring case. With
                    // no kitMetaFilter, every kit peptide is allowed. Example: the filter
                    // {Selected: "true"} keeps peptides whose Selected bool prints as "True".
                    foreach (KeyValuePair<string, QcKitPeptide> kvp in qcKitPeptides)
                    {
                        //check criterias for each available peptide
                        QcKitPeptide p = kvp.Value;
                        //suppose its fine
                        bool peptideOk = true;
                        if ( kitMetaFilter != null )
                        {
                            foreach (KeyValuePair<string, string> mfKvp in kitMetaFilter)
                            {
                                //and check each
                                object val;
                                if (!p.TryGetValue(mfKvp.Key, out val) || !val.ToString().Equals(mfKvp.Value, StringComparison.OrdinalIgnoreCase))
                                {
                                    peptideOk = false;
                                }
                            }
                        }
                        //so maybe its an ok peptide..
                        if (peptideOk)
                            stripIdFilter.Add(kvp.Key);
                    }
                }
                else
                {
                    // Without a kit list, the id filter is switched off entirely.
                    stripIdFilter = null;
                }

                Enum[] oldIndex = null;
                while (reader.Read())
                {

                    XmlNodeType nType = reader.NodeType;

                    if (nType == XmlNodeType.Element)
                    {
                        // "v" elements met directly here lie outside any QcAssay, since assay
                        // contents are consumed by simpleParseQCAssayEntry. They are added without
                        // the Run check used by getSimpleRunValuesByID.
                        if (reader.Name.Equals("v"))
                        {
                            //has matching old order number
                            string order = reader.GetAttribute("id");

                            order = getNewIndex(order, oldIndex);

                            if (idStringList.ContainsKey(order))
                            {
                                if (!parsedSimpleValues.ContainsKey(idStringList[order]))
                                    parsedSimpleValues[idStringList[order]] = new List<float>();

                                reader.Read();

                                addData(reader.Value, parsedSimpleValues[idStringList[order]], allowNAN);
                            }
                        }
                        else if (reader.Name.Equals("QcAssay", StringComparison.OrdinalIgnoreCase ))
                        {
                            // simpleParseQCAssayEntry advances the shared reader to the closing
                            // QcAssay tag, so the outer loop resumes after the assay and never
                            // sees its "v" elements.
                            Dictionary<Enum, List<float>> parsedQCAssay = simpleParseQCAssayEntry(reader, idStringList, valueFilter, stripIdFilter, oldIndex, allowNAN);
                            // merge the values into the same dict..
                            foreach (KeyValuePair<Enum, List<float>> kvp in parsedQCAssay)
                            {
                                if (!parsedSimpleValues.ContainsKey(kvp.Key))
                                    parsedSimpleValues[kvp.Key] = new List<float>();
                                // Values are appended in file order. A key's array therefore holds
                                // each accepted assay's values, plus NaN placeholders for rejected
                                // assays when allowNAN is set.
                                parsedSimpleValues[kvp.Key].AddRange(kvp.Value);
                            }
                        }
                        else if (reader.Name.Equals("enum"))
                        {
                            oldIndex = initEnumDictionary(reader);
                        }
                    }
                }

                // As in getSimpleRunValuesByID, null is returned if anything threw before this
                // point.
                simpleValues = new Dictionary<Enum, float[]>();
                foreach (KeyValuePair<Enum, List<float>> kvp in parsedSimpleValues)
                {
                    simpleValues[kvp.Key] = kvp.Value.ToArray();
                }
            }
            catch
            {

            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
            return simpleValues;
        }

        /// <summary>
        /// Reads one QcAssay from its start tag, where the reader must be positioned, through its
        /// end tag, and returns the values of requested keys found in it. An assay whose id the
        /// idFilter excludes is skipped without parsing. An assay that passes is parsed, and a
        /// value filter on any key can then still reject it.
        /// </summary>
        private Dictionary<Enum, List<float>> simpleParseQCAssayEntry( XmlReader reader, Dictionary<String, Enum> idSet, Dictionary<string, List<PlotQcAssayValueFilter>> valueFilter, HashSet<string> idFilter, Enum[] oldIndices, bool allowNAN) 
        {
            bool hasToMatchFilter = false;
            string id = reader.GetAttribute("id");

            // hasToMatchFilter starts true when there is no id filter or the id is listed, and
            // value filters can only turn it false. True at the end means the assay's values are
            // returned.
            hasToMatchFilter = (idFilter == null || idFilter.Contains(id));

            Dictionary<Enum, List<float>> parsedSimpleValues = new Dictionary<Enum, List<float>>();

            // finished ends the loop at the matching QcAssay end tag.
            bool finished = false;
            if( hasToMatchFilter)
                while (!finished && reader.Read())
                {

                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            if (reader.Name.Equals("v"))
                            {
                                // The assay id is no longer needed, so the variable is reused for
                                // each value's remapped key index.
                                id = reader.GetAttribute("id");
                                id = getNewIndex(id, oldIndices);
                                // Steps onto the value text before either check, since both need
                                // reader.Value.
                                reader.Read();
                                if (idSet.ContainsKey(id))
                                {
                                    if (!parsedSimpleValues.ContainsKey(idSet[id]))
                                        parsedSimpleValues[idSet[id]] = new List<float>();
                                    addData(reader.Value, parsedSimpleValues[idSet[id]], allowNAN);
                                }
                                // Each value stored for a filtered key must pass every filter on
                                // that key. One failure rejects the whole assay, though reading
                                // still runs to the end tag. Example: for values "3|12", a filter
                                // returning false for 12 rejects the assay.
                                if (valueFilter.ContainsKey(id))
                                {
                                    List<float> valueRetVal = new List<float>();
                                    // Parsed again into a separate list with NaN dropped, so
                                    // filters never see NaN even when allowNAN is set.
                                    addData(reader.Value, valueRetVal, false);

                                    foreach (float value in valueRetVal)
                                    {
                                        foreach (PlotQcAssayValueFilter filter in valueFilter[id])
                                            hasToMatchFilter = (hasToMatchFilter && filter.filter(value));
                                    }
                                }
                            }

                            // After the extra Read, a self-closed last "v" element leaves the
                            // reader on the closing QcAssay tag. Checking here keeps the loop from
                            // reading past the assay.
                            if (reader.NodeType == XmlNodeType.EndElement && reader.Name.Equals("QcAssay", StringComparison.OrdinalIgnoreCase))
                                finished = true;
                            break;
                        case XmlNodeType.EndElement: //Display the end of the element.
                            if (reader.Name.Equals("QcAssay", StringComparison.OrdinalIgnoreCase))
                            {
                                finished = true;
                            }
                            break;
                    }

                }
            else
                while (!finished && reader.Read())
                {
                    // For an assay rejected by id, the contents are skipped up to the closing tag
                    // so the caller's reader stays in step.
                    if (reader.NodeType == XmlNodeType.EndElement && reader.Name.Equals("QcAssay", StringComparison.OrdinalIgnoreCase))
                    {
                        finished = true;
                    }
                }
            //parse an entry
            //if id is not given
            //    or idFilter exists and contains the id
            //              and all filter matches the filter
            //
            if (!hasToMatchFilter)
            {
                //however data should be returned!
                Dictionary<Enum, List<float>> returnValue = new Dictionary<Enum, List<float>>();
                // A rejected assay contributes nothing unless allowNAN is set; then each value
                // read for a requested key becomes NaN, keeping the count per key. Example: key X
                // read as [1.5, 2.0] becomes [NaN, NaN]. An assay rejected by id has no values
                // read and returns an empty map either way.
                if (allowNAN)
                {
                    foreach (KeyValuePair<Enum, List<float>> kvp in parsedSimpleValues)
                    {
                        if (!returnValue.ContainsKey(kvp.Key))
                            returnValue[kvp.Key] = new List<float>();
                        foreach (float v in kvp.Value)
                            returnValue[kvp.Key].Add(Single.NaN);
                    }
                }
                return returnValue;
            }
            return parsedSimpleValues;
        }

        //v is a string two cases. either direct id or a nested list of ids!
        internal static void addData(string v, List<Single> list, bool allowNaN = false)
        {
            // Tries the whole text as one number first through Util.TrySafeParse, and a parsed NaN
            // is kept only when allowNaN is set. Otherwise the text is split on '|' and each part
            // is parsed recursively with NaN never allowed, so NaN inside a list is dropped.
            // Example: if "1.5|NaN|2" does not parse as one number, it adds 1.5 and 2. Unparsable
            // text without '|' adds nothing, as do null and whitespace.
            if (!String.IsNullOrWhiteSpace(v))
            {
                double value;
                if (Util.TrySafeParse(v, true, out value))
                {
                    if (!double.IsNaN(value) || allowNaN)
                    {
                        list.Add((float)value);
                        return;
                    }
                }
                string[] vArray = v.Split('|');
                if (vArray.Length > 1)//is nested! //add all values
                {
                    for( int i = 0; i < vArray.Length; i++)
                        addData(vArray[i], list, false);
                }
            }
        }

        //for new qcs where the data is entered already id||id||id
        //this function always returns a float[] array.
        internal static float[] tryParseValue( string v)
        {
            // NaN is always dropped because addData runs with NaN disallowed, so the array can be
            // shorter than the listed values and is empty for blank text.
            List<float> retValue = new List<float>();
            addData(v, retValue, false);
            float[] values = new float[retValue.Count];
            int index = 0;
            foreach (Single value in retValue)
            {
                float fv = (float)value;
                values[index++] = fv;
            }
            return values;
        }

        /// <summary>
        /// Remaps a "v" id from the file's old key order to the current index, returned as text;
        /// non-numeric ids come back unchanged. Example: after an "enum" element "A|B|C", id "1"
        /// names B and yields B's current index from QCManager, and id "7" lies outside the array
        /// and stays "7". If position 1 holds null, the exception from the int overload becomes
        /// "-1".
        /// </summary>
        private string getNewIndex(String indexString, Enum[] oldOrder)
        {
            int index;
            String nIndex;
            if (Int32.TryParse(indexString, out index))
            {
                try
                {
                    nIndex = getNewIndex(index, oldOrder).ToString();
                }
                catch
                {
                    nIndex = "-1";
                }
            }
            else//no update in Oldorder system!
            {
                return indexString;
            }
            return nIndex;
        }
        /// <summary>
        /// Handles the upward compatibility by rearranging the index values according
        ///  to the old order definition!
        /// </summary>
        private int getNewIndex(int index, Enum[] oldOrder)
        {
            //it has a definition
            if (oldOrder != null && index >= 0 && index < oldOrder.Length)// it is a valid index..
            {
                if (oldOrder[index] != null)
                {
                    // Resolves the key the file stored at this position to its current index.
                    return QCManager.getInstance().getQCEnumIndex(oldOrder[index]);
                }
                else //it is not identified anymore... 
                {
                    throw new Exception("Enum Key is no longer present in current version. There is no Plot to display");
                }
            }
            else//it is not defined.. standard definition! ...validity also warranted!
            {
                // An index with no old order, a negative index, or one past the end of the old
                // order passes through as already current.
                return index;
            }
        }

        /// <summary>
        /// Lazy implementation... does not really parse the stats only meta!
        /// Theories primary key is the QCHistory report path. it is uniq for one instrument
        /// 
        /// 
        /// However this key does not need to be unique. theory says its unique within a calibration..
        /// sufficient for quick operations
        /// </summary>
        public RunData getRunData(string file)
        {
            XmlReader reader = null;
            try
            {
                reader = getXMLReader(file);
                // Fields missing from the file stay empty strings, and the method type stays
                // METHOD_TYPE_UNKOWN.
                string id = "";
                string acqDate = "";
                string analyzeDate = "";
                string user = "";
                MethodType method = MethodType.METHOD_TYPE_UNKOWN;
                Dictionary<Enum, String> meta = new Dictionary<Enum, string>();
                Enum[] oldIndex = null;

                // Run, date, user, value and method elements are taken in whatever order they
                // appear, up to the metadata end tag.
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        if (reader.Name.Equals(QualityControl.QCWriter.QCXMLTags.QCENUM_TAG_ELEMENT_NAME))
                        {
                            oldIndex = initEnumDictionary(reader);
                        }
                        else if (reader.Name.Equals("Run"))
                        {
                            // The Run element's id attribute becomes the run's id.
                            id = reader.GetAttribute(QCXMLTags.VALUE_TAG_ID_ATTRIBUTE);
                        }
                        else if (reader.Name.Equals(QualityControl.QCWriter.QCXMLTags.ACQUISITIONDATE_ELEMENT_NAME))
                        {
                            // Each date or user element is followed by its text node, and one Read
                            // moves onto it so that Value holds the text.
                            reader.Read();
                            acqDate = reader.Value;
                        }
                        else if (reader.Name.Equals(QualityControl.QCWriter.QCXMLTags.ANALYSISDATE_ELEMENT_NAME))
                        {
                            reader.Read();
                            analyzeDate = reader.Value;
                        }
                        else if (reader.Name.Equals(QualityControl.QCWriter.QCXMLTags.USERTAG_ELEMENT_NAME))
                        {
                            reader.Read();
                            user = reader.Value;
                            user = user != null ? user.Trim() : user; //trim ffe after message!
                        }
                        else if (reader.Name.Equals(QualityControl.QCWriter.QCXMLTags.VALUE_TAG_ELEMENT_NAME))
                        {
                            // Value elements map their remapped id to a QC enum and store the raw
                            // text as metadata, and a repeated key keeps the last text. A
                            // non-numeric id makes int.Parse throw, which ends the whole call with
                            // null.
                            string qcEnumIndexString = reader.GetAttribute(QCXMLTags.VALUE_TAG_ID_ATTRIBUTE);
                            qcEnumIndexString = getNewIndex(qcEnumIndexString, oldIndex);
                            int qcEnumIndex = int.Parse(qcEnumIndexString);
                            reader.Read();
                            Enum qcMetaEnum = QCManager.getInstance().parseEnumInt(qcEnumIndex); 
                            meta[qcMetaEnum] =  reader.Value;
                        }
                        else if (reader.Name.Equals(QualityControl.QCWriter.QCXMLTags.METHOD_TYPE_ELEMENT_NAME))
                        {
                            reader.Read();
                            // The method text is matched against MethodType names ignoring case;
                            // an unknown name throws, and the call returns null.
                            method = (MethodType)Enum.Parse(typeof(MethodType), reader.Value, true);
                        }
                    }
                    else if (reader.NodeType == XmlNodeType.EndElement)
                    {
                        // Reading stops at the end of the metadata section, so the rest of the
                        // file is never read.
                        if (reader.Name.Equals(QualityControl.QCWriter.QCXMLTags.META_TAG_ELEMENT_NAME))
                        {
                            reader.Close();
                            break;
                        }
                    }
                }
                // RunData is built from whatever was found before the metadata end tag or the end
                // of the file.
                RunData retValue = new RunData(id, acqDate, analyzeDate, user);
                retValue.Meta = meta;
                retValue.File = file;
                retValue.Method = method;//alles setzen
                reader.Close();
                return retValue;
            }
            catch (Exception e)
            {
                // Any failure is printed with the file path, and the method returns null instead
                // of throwing.
                Console.WriteLine(e.Message + " (" + file + ")");
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
            return null;
        }

        //new QCHistory Import from v3.2.1
        private Enum[] initEnumDictionary(XmlReader reader)
        {
            // Reads the key names in the enum element's text, split on '|'. Position i in the
            // returned array is the key that old index i stood for, and parseEnum's result is
            // stored as is. The reader must be on that element's start tag; otherwise null is
            // returned. The text node is consumed.
            List<Enum> retValue = new List<Enum>();
            if (reader.NodeType == XmlNodeType.Element
                && reader.Name.Equals(QualityControl.QCWriter.QCXMLTags.QCENUM_TAG_ELEMENT_NAME))
            {
                reader.Read();
                string enums = reader.Value;
                string[] enumArray = enums.Split('|');
                for (int i = 0; i < enumArray.Length; i++)
                {
                    Enum enumValue = QCManager.getInstance().parseEnum(enumArray[i]);
                    retValue.Add(enumValue);
                }
                return retValue.ToArray();
            }
            return null;
        }

        /// <summary>
        /// Reads each QcAssay whose id is selected, or all of them when selectedPeptides is null,
        /// into QCAssay objects. It then appends a placeholder for each selected id the file never
        /// contained, filled with NaN text for every key seen in any assay read. Example: with {A,
        /// B, C} selected and a file holding A and B with keys X and Y, C is added with X and Y set
        /// to NaN.
        /// </summary>
        public List<QCAssay> getQcAssayEntriesWithMissingValues(string file, HashSet<string> selectedPeptides)
        {
            XmlReader reader = null;
            List<QCAssay> qcAssays = new List<QCAssay>();
            HashSet<Enum> columns = new HashSet<Enum>();
            // Starts as a copy of the selection so the caller's set is left unchanged; ids are
            // removed as their assays are found.
            HashSet<string> missing = new HashSet<string>();
            //copy available peptides
            if (selectedPeptides != null)
            {
                foreach (string sp in selectedPeptides) missing.Add(sp);
            }
            try
            {
                reader = getXMLReader(file);
                QCAssay qcAssay = null;
                Enum[] oldIndex = null;
                while (reader.Read())
                {
                    switch (reader.NodeType) // The node is an element.
                    {
                        case XmlNodeType.Element:
                            if (reader.Name.Equals(QualityControl.QCWriter.QCXMLTags.QCENUM_TAG_ELEMENT_NAME))
                            {
                                oldIndex = initEnumDictionary(reader);
                            }
                            else if (reader.Name.Equals(QualityControl.QCWriter.QCXMLTags.VALUE_TAG_ELEMENT_NAME))
                            {
                                // Only "v" elements inside an accepted assay count. Those outside
                                // any assay or in unselected assays are skipped.
                                if (qcAssay != null)
                                {
                                    string order = reader.GetAttribute(QualityControl.QCWriter.QCXMLTags.VALUE_TAG_ID_ATTRIBUTE);

                                    order = getNewIndex(order, oldIndex);

                                    // int.Parse throws for a non-numeric id, and the empty catch
                                    // below then stops reading, keeping the assays gathered so
                                    // far.
                                    Enum key = QCManager.getInstance().parseEnumInt(int.Parse(order));
                                    reader.Read();
                                    string value = reader.Value;
                                    if (qcAssay != null)
                                    {
                                        // Every key read is noted so that placeholders for missing
                                        // peptides get the same columns.
                                        columns.Add(key);
                                        qcAssay.AddValue(key, reader.Value);
                                    }
                                    // A self-closed last "v" element leaves the reader on the
                                    // QcAssay end tag after the extra Read. The assay is closed
                                    // here, because the next Read would skip past that tag before
                                    // the EndElement case could see it.
                                    if (reader.NodeType == XmlNodeType.EndElement && reader.Name.Equals("QcAssay", StringComparison.OrdinalIgnoreCase))
                                    {
                                        qcAssays.Add(qcAssay);
                                        qcAssay = null;
                                    }
                                }
                            }
                            else if (reader.Name.Equals("QcAssay", StringComparison.OrdinalIgnoreCase))
                            {
                                string id = reader.GetAttribute(QualityControl.QCWriter.QCXMLTags.VALUE_TAG_ID_ATTRIBUTE);
                                if (selectedPeptides == null || selectedPeptides.Contains(id))
                                {
                                    missing.Remove(id);
                                    // A selected id that appears twice in the file yields two
                                    // QCAssay objects.
                                    qcAssay = new QCAssay(id);
                                }
                            }
                            break;
                        case XmlNodeType.EndElement: //Display the end of the element.
                            if (reader.Name.Equals("QcAssay", StringComparison.OrdinalIgnoreCase) && qcAssay != null)
                            {
                                // This is the normal close of an accepted assay; an assay left
                                // open because reading stopped is not added.
                                qcAssays.Add(qcAssay);
                                qcAssay = null;
                            }
                            break;
                    }
                }
            } catch { }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
            {
                // Runs whether or not reading failed. Placeholder order follows the HashSet, which
                // need not match the selection order.
                Enum[] cols = columns.ToArray();
                foreach (string m in missing)
                {
                    QCAssay qcAssay = new QCAssay(m);
                    for (int i = 0; i < cols.Length; i++)
                    {
                        // Single.NaN.ToString() uses the current culture's NaN symbol.
                        qcAssay.AddValue(cols[i], Single.NaN.ToString());
                    }
                    qcAssays.Add(qcAssay);
                }
                return qcAssays;
            }
        }

        /// <summary>
        /// Reads like getQcAssayEntriesWithMissingValues but adds no placeholders. It returns one
        /// QCAssay per selected QcAssay element in file order, or one per element when
        /// selectedPeptides is null.
        /// </summary>
        public List<QCAssay> getQCAssayEntries(string file, HashSet<string> selectedPeptides)
        {
            XmlReader reader = null;
            List<QCAssay> qcAssays = new List<QCAssay>();

            try
            {
                reader = getXMLReader(file);
                QCAssay qcAssay = null;
                Enum[] oldIndex = null;
                while (reader.Read())
                {
                    switch (reader.NodeType) // The node is an element.
                    {
                        case XmlNodeType.Element:
                            if (reader.Name.Equals(QualityControl.QCWriter.QCXMLTags.QCENUM_TAG_ELEMENT_NAME))
                            {
                                oldIndex = initEnumDictionary(reader);
                            }
                            else if (reader.Name.Equals(QualityControl.QCWriter.QCXMLTags.VALUE_TAG_ELEMENT_NAME))
                            {
                                if (qcAssay != null)
                                {
                                    string order = reader.GetAttribute(QualityControl.QCWriter.QCXMLTags.VALUE_TAG_ID_ATTRIBUTE);

                                    order = getNewIndex(order, oldIndex);

                                    Enum key = QCManager.getInstance().parseEnumInt(int.Parse(order));
                                    reader.Read();
                                    string value = reader.Value;
                                    if (qcAssay != null)
                                    {
                                        qcAssay.AddValue(key, reader.Value);
                                    }
                                    if (reader.NodeType == XmlNodeType.EndElement && reader.Name.Equals("QcAssay", StringComparison.OrdinalIgnoreCase))
                                    {
                                        qcAssays.Add(qcAssay);
                                        qcAssay = null;
                                    }
                                }
                            }
                            else if (reader.Name.Equals("QcAssay", StringComparison.OrdinalIgnoreCase))
                            {
                                string id = reader.GetAttribute(QualityControl.QCWriter.QCXMLTags.VALUE_TAG_ID_ATTRIBUTE);
                                // Unselected assays leave qcAssay null, so their values are
                                // ignored.
                                if (selectedPeptides == null || selectedPeptides.Contains(id))
                                {
                                    qcAssay = new QCAssay(id);
                                }
                            }
                            break;
                        case XmlNodeType.EndElement: //Display the end of the element.
                            if (reader.Name.Equals("QcAssay", StringComparison.OrdinalIgnoreCase) && qcAssay != null)
                            {
                                qcAssays.Add(qcAssay);
                                qcAssay = null;
                            }
                            break;
                    }
                }
            } catch { }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
            // If reading threw, this is the list gathered up to that point.
            return qcAssays;
        }
    }
}
