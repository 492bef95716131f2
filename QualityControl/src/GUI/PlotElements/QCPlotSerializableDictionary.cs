/*
 * Settings live in one private map from key to text, and each typed property converts to and from
 * that text when called, so getters build new arrays or dictionaries on every read. Separators
 * nest in levels: DICSEPERATOR divides entries, ENTRYSEPERATOR divides a key from its value,
 * SEPERATOR divides list items inside a value, and DICSUBSEPERATOR divides a kit filter key from
 * its value. To save, callers set properties and then call Serialize; to load, they call Parse and
 * then read properties. Parse needs the same separator characters and key names that Serialize
 * used.
 */
using GuiTemplates;
using QualityControl.GUI.PlotElements.PlotFilter;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace QualityControl.GUI.PlotElements
{
    /// <summary>
    /// Stores plot settings as key/value text and round-trips them through a single string starting
    /// with QCPLOTKEY. Getters return defaults for keys that are absent.
    /// </summary>
    public class QCPlotSerializableDictionary
    {
        /// <summary>
        /// One text value per key; assigning a property overwrites it, and only keys that were
        /// assigned appear in Serialize output.
        /// </summary>
        private Dictionary<SerializationKeys, string> dic = new Dictionary<SerializationKeys, string>();

        public string Serialize()
        {
            string code = QCPLOTKEY;
            // Starts empty so the first entry gets no leading separator; for example, YLabel
            // "Area" and Normalize true give the prefix, then YLabel, ENTRYSEPERATOR, Area,
            // DICSEPERATOR, Normalize, ENTRYSEPERATOR, True, in the map's enumeration order.
            string dicSep = "";
            foreach (KeyValuePair<SerializationKeys, string> kvp in dic)
            {
                // Entries are joined as key ENTRYSEPERATOR value, separated by DICSEPERATOR;
                // list-valued entries already use SEPERATOR or DICSUBSEPERATOR inside their value.
                code += dicSep + kvp.Key.ToString() + ENTRYSEPERATOR + kvp.Value;
                dicSep = DICSEPERATOR.ToString();
            }

            // Each control character is swapped for a bracketed text token, so the code holds only
            // printable text. Parse reverses this before splitting, so literal tokens typed inside
            // a value would also be turned back into separators.
            code = code.Replace(SEPERATOR.ToString(), "[SEPERATOR]");
            // The order of these replacements does not matter, because no bracketed token contains
            // a control character.
            code = code.Replace(DICSEPERATOR.ToString(), "[DICSEPERATOR]");
            code = code.Replace(DICSUBSEPERATOR.ToString(), "[DICSUBSEPERATOR]");
            code = code.Replace(ENTRYSEPERATOR.ToString(), "[ENTRYSEPERATOR]");

            return code;
        }

        public static QCPlotSerializableDictionary Parse(string s)
        {
            // A fresh instance is filled and returned, so parsing never touches an existing
            // object.
            QCPlotSerializableDictionary ret = new QCPlotSerializableDictionary();

            // Anything without the prefix is rejected with a FormatException, which callers use to
            // recognise the older format.
            if (s.StartsWith(QCPLOTKEY))
            {
                string decoded = s.Substring(QCPLOTKEY.Length);
                
                // Tokens must be turned back into control characters before the split below, or
                // the entries would not separate.
                decoded = decoded.Replace("[SEPERATOR]", SEPERATOR.ToString());
                decoded = decoded.Replace("[DICSEPERATOR]", DICSEPERATOR.ToString());
                decoded = decoded.Replace("[DICSUBSEPERATOR]", DICSUBSEPERATOR.ToString());
                decoded = decoded.Replace("[ENTRYSEPERATOR]", ENTRYSEPERATOR.ToString());

                // With no entries, Serialize returns just the prefix; here decoded is then empty,
                // Split gives one empty entry, Enum.TryParse rejects it, and the result is an
                // empty map.
                string[] deserializeEntries = decoded.Split(DICSEPERATOR);
                foreach (string s1 in deserializeEntries)
                {
                    string[] kvp = s1.Split(ENTRYSEPERATOR);
                    SerializationKeys key;
                    // Unknown key names are skipped, so codes containing keys this version does
                    // not know still parse. An entry without ENTRYSEPERATOR throws an
                    // IndexOutOfRangeException.
                    if (Enum.TryParse(kvp[0], out key))
                    {
                        // If a key appears twice, the later value overwrites the earlier one.
                        ret.dic[key] = kvp[1];
                    }
                }
            }
            else
            {
                throw new FormatException("Not a valid QCPlotSerializableDictionary definition");
            }
            return ret;
        }

        /// <summary>
        /// An absent label reads as the empty string; XLabel and Title follow the same pattern.
        /// </summary>
        public string YLabel
        {
            get
            {
                if (dic.ContainsKey(SerializationKeys.YLabel))
                {
                    return dic[SerializationKeys.YLabel];
                }
                return "";
            }
            set { dic[SerializationKeys.YLabel] = value; }
        }

        public string XLabel
        {
            get
            {
                if (dic.ContainsKey(SerializationKeys.XLabel))
                {
                    return dic[SerializationKeys.XLabel];
                }
                return "";
            }
            set { dic[SerializationKeys.XLabel] = value; }
        }

        public Dictionary<string, string> KitMetaFilter
        {
            get
            {
                // Built anew on each read, so changing the returned dictionary does not change the
                // stored settings until it is assigned back.
                Dictionary<string, string> kitMetaFilter = new Dictionary<string, string>();
                if (dic.ContainsKey(SerializationKeys.KitMetaFilter))
                {
                    string kitFilter = dic[SerializationKeys.KitMetaFilter];
                    foreach (string subFilter in kitFilter.Split(SEPERATOR))
                    {
                        string[] filterEntry = subFilter.Split(DICSUBSEPERATOR);
                        // Items without DICSUBSEPERATOR are dropped and parts after the second are
                        // ignored; a stored empty string yields one empty item and so an empty
                        // dictionary.
                        if (filterEntry.Length >= 2)
                        {
                            kitMetaFilter[filterEntry[0]] = filterEntry[1];
                        }
                    }
                }
                return kitMetaFilter;
            }
            set
            {
                // Assigning null leaves any stored filter in place instead of clearing it. The
                // same holds for the other list setters.
                if (value != null)
                {
                    string kitMetaFilter = "";
                    string subSep = "";
                    foreach (KeyValuePair<string, string> filter in value)
                    {
                        // For example, {Charge: 2, Type: iRT} is stored as Charge,
                        // DICSUBSEPERATOR, 2, SEPERATOR, Type, DICSUBSEPERATOR, iRT.
                        kitMetaFilter += subSep + filter.Key + DICSUBSEPERATOR + filter.Value;
                        subSep = SEPERATOR.ToString();
                    }
                    dic[SerializationKeys.KitMetaFilter] = kitMetaFilter;
                }
            }
        }

        public DataMode[] DataModes
        {
            get
            {
                if (dic.ContainsKey(SerializationKeys.DataMode))
                {
                    string dataModes = dic[SerializationKeys.DataMode];
                    // A stored empty string splits into one empty item, which int.Parse rejects
                    // with a FormatException.
                    string[] modes = dataModes.Split(SEPERATOR);

                    DataMode[] definedModes = new DataMode[modes.Length];

                    for (int i = 0; i < modes.Length; i++)
                    {
                        // Modes are stored as integer values, so renumbering the DataMode enum
                        // changes what saved codes mean.
                        definedModes[i] = (DataMode)int.Parse(modes[i]);
                    }
                    return definedModes;
                }
                else
                {
                    // A code without data modes defaults to MEDIAN alone.
                    return new DataMode[] { (DataMode)Enum.Parse(typeof(DataMode), "MEDIAN") };
                }
            }
            // For example, two modes with integer values 0 and 2 are stored as 0, SEPERATOR, 2.
            set
            {
                if (value != null)
                {
                    string code = "";
                    string sep = "";
                    foreach (DataMode mode in value)
                    {
                        code += sep + ((int)mode).ToString();
                        sep = SEPERATOR.ToString();
                    }
                    dic[SerializationKeys.DataMode] = code;
                }
            }
        }

        public bool Normalize
        {
            // Stored text comes from bool.ToString, so it is True or False; any other text makes
            // bool.Parse throw a FormatException.
            get { return dic.ContainsKey(SerializationKeys.Normalize) && bool.Parse(dic[SerializationKeys.Normalize]); }
            set { dic[SerializationKeys.Normalize] = value.ToString(); }
        }

        public bool UseLogScale
        {
            get { return dic.ContainsKey(SerializationKeys.UseLogScale) && bool.Parse(dic[SerializationKeys.UseLogScale]); }
            set { dic[SerializationKeys.UseLogScale] = value.ToString(); }
        }

        public bool AllowLogScale
        {
            // AllowLogScale and AllowNormalize default to true when absent, while the other flags
            // default to false.
            get { return !dic.ContainsKey(SerializationKeys.AllowLogScale) || bool.Parse(dic[SerializationKeys.AllowLogScale]); }
            set { dic[SerializationKeys.AllowLogScale] = value.ToString(); }
        }

        public bool AllowNormalize
        {
            get { return !dic.ContainsKey(SerializationKeys.AllowNormalize) || bool.Parse(dic[SerializationKeys.AllowNormalize]); }
            set { dic[SerializationKeys.AllowNormalize] = value.ToString(); }
        }

        public bool ShowLines
        {
            // ShowLines, like Normalize and UseLogScale, reads as false when the key is absent.
            get { return dic.ContainsKey(SerializationKeys.ShowLines) && bool.Parse(dic[SerializationKeys.ShowLines]); }
            set { dic[SerializationKeys.ShowLines] = value.ToString(); }
        }

        public string Title
        {
            get
            {
                if (dic.ContainsKey(SerializationKeys.Title))
                {
                    return dic[SerializationKeys.Title];
                }
                return "";
            }
            set { dic[SerializationKeys.Title] = value; }
        }

        public PlotQcAssayValueFilter[] YAxisValueFilter
        {
            get
            {
                List<PlotQcAssayValueFilter> ret = new List<PlotQcAssayValueFilter>();
                if (dic.ContainsKey(SerializationKeys.QCYValueFilter))
                {
                    string valueFilters = dic[SerializationKeys.QCYValueFilter];
                    foreach (string s in valueFilters.Split(SEPERATOR))
                    {
                        // Items for which PlotQcAssayValueFilter.Parse returns null are skipped,
                        // so the array can be shorter than the stored list.
                        PlotQcAssayValueFilter filter = PlotQcAssayValueFilter.Parse(s);
                        if (filter != null)
                        {
                            ret.Add(filter);
                        }
                    }
                }
                return ret.ToArray();
            }
            set
            {
                if (value != null)
                {
                    string code = "";
                    string sep = "";
                    for (int i = 0; i < value.Length; i++)
                    {
                        // Each filter writes its own text form through ToParsableString, which the
                        // getter reads back through PlotQcAssayValueFilter.Parse.
                        code += sep + value[i].ToParsableString();
                        sep = SEPERATOR.ToString();
                    }
                    dic[SerializationKeys.QCYValueFilter] = code;
                }
            }
        }

        public Enum[] QCVariablesYAxis
        {
            get
            {
                if (dic.ContainsKey(SerializationKeys.QCVariablesYAxis))
                {
                    return parseEnumString(dic[SerializationKeys.QCVariablesYAxis]);
                }
                return new Enum[0];
            }
            set
            {
                // Unlike the other list setters, this stores a value even for null, because
                // serializeEnums turns null into an empty string.
                dic[SerializationKeys.QCVariablesYAxis] = serializeEnums(value);
            }
        }

        public Enum[] QCVariablesXAxis
        {
            get
            {
                if (dic.ContainsKey(SerializationKeys.QCVariablesXAxis))
                {
                    return parseEnumString(dic[SerializationKeys.QCVariablesXAxis]);
                }
                return new Enum[0];
            }
            set
            {
                dic[SerializationKeys.QCVariablesXAxis] = serializeEnums(value);
            }
        }

        public Color[] ColorCode
        {
            get
            {
                List<Color> ret = new List<Color>();
                if (dic.ContainsKey(SerializationKeys.ColorCode))
                {
                    // Each item is an HTML colour string as written by ColorTranslator.ToHtml,
                    // which keeps no alpha channel.
                    string[] colorNames = dic[SerializationKeys.ColorCode].Split(SEPERATOR);
                    for (int i = 0; i < colorNames.Length; i++)
                    {
                        ret.Add(ColorTranslator.FromHtml(colorNames[i]));
                    }
                }
                return ret.ToArray();
            }
            set
            {
                if (value != null)
                {
                    string code = "";
                    string sep = "";
                    for (int i = 0; i < value.Length; i++)
                    {
                        // ColorTranslator.ToHtml writes a known named colour by name and other
                        // colours as #RRGGBB.
                        code += sep + ColorTranslator.ToHtml(value[i]);
                        sep = SEPERATOR.ToString();
                    }
                    dic[SerializationKeys.ColorCode] = code;
                }
            }
        }

        public double[] ColorBoundaries
        {
            get
            {
                List<double> ret = new List<double>();
                if (dic.ContainsKey(SerializationKeys.ColorBoundaries))
                {
                    string[] numbers = dic[SerializationKeys.ColorBoundaries].Split(SEPERATOR);
                    for (int i = 0; i < numbers.Length; i++)
                    {
                        // Each boundary is read back through SafeParse, in the order the
                        // boundaries were written.
                        ret.Add(EnvironmentVariables.Util.SafeParse(numbers[i]));
                    }
                }
                return ret.ToArray();
            }
            set
            {
                if (value != null)
                {
                    string code = "";
                    string sep = "";
                    for (int i = 0; i < value.Length; i++)
                    {
                        // double.ToString uses the current culture's number format.
                        code += sep + value[i].ToString();
                        sep = SEPERATOR.ToString();
                    }
                    dic[SerializationKeys.ColorBoundaries] = code;
                }
            }
        }

        /// <summary>
        /// Control characters are used as separators so they are unlikely to occur in labels or
        /// filter text. Changing them breaks existing saved codes.
        /// </summary>
        private static char SEPERATOR = (char)0x86;
        /// <summary>
        /// The four separators must all differ from each other, since Parse splits on each one.
        /// </summary>
        private static char DICSEPERATOR = (char)0x87;
        private static char DICSUBSEPERATOR = (char)0x8A;
        private static char ENTRYSEPERATOR = (char)0x8B;

        /// <summary>
        /// Parse checks for this prefix and removes it before decoding.
        /// </summary>
        private static string QCPLOTKEY = "QCPLOTSERIALIZOR";

        /// <summary>
        /// Each name is resolved through QCManager, so the names must match what parseEnum accepts.
        /// </summary>
        private static Enum[] parseEnumString(string s)
        {
            // One enum per item, in stored order; the result has as many members as the text has
            // items.
            List<Enum> ret = new List<Enum>();
            foreach (string enumString in s.Split(SEPERATOR))
            {
                // A name that parseEnum cannot resolve has whatever outcome that method gives;
                // nothing here catches it.
                ret.Add(QCManager.getInstance().parseEnum(enumString));
            }
            return ret.ToArray();
        }

        /// <summary>
        /// Enum.ToString gives the member name, which parseEnumString later hands back to
        /// parseEnum.
        /// </summary>
        private static string serializeEnums(Enum[] enums)
        {
            string code = "";
            string sep = "";
            // The null check in the loop condition makes a null array produce an empty string
            // instead of throwing.
            for (int i = 0; enums != null && i < enums.Length; i++)
            {
                code += sep + enums[i].ToString();
                sep = SEPERATOR.ToString();
            }
            return code;
        }

        public bool HideLegend
        {
            // Reads as false when the key is absent.
            get { return dic.ContainsKey(SerializationKeys.HideLegend) && bool.Parse(dic[SerializationKeys.HideLegend]); }
            set { dic[SerializationKeys.HideLegend] = value.ToString(); }
        } 
    }
}
