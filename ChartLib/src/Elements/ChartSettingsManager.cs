/*
 * Keeps per-chart boolean settings in a singleton, keyed by each chart's key, and persists them to
 * the file at DBPATH using DataContractSerializer. Assigning DBPATH reads that file into memory at
 * once. Storing a chart merges its flags into memory and rewrites the whole file. Both public
 * chart methods act only while the private ENABLED flag is true, and it starts false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Runtime.Serialization;

namespace ChartLib.Elements
{
    public class ChartSettingsManager
    {
        private static string _dbpath = null;

        /// <summary>
        /// Assigning a path loads at once. A null path, or a file that does not exist, leaves the
        /// in-memory settings as they were.
        /// </summary>
        public static string DBPATH { get {
                return _dbpath;
            }
            set {
                _dbpath = value;
                getInstance().load();
            }
        }
       
        private static ChartSettingsManager instance;
        /// <summary>
        /// The outer key is the chart key; the inner map links each setting name to its flag.
        /// </summary>
        private Dictionary<String, Dictionary<String, bool>> chartsdb = new Dictionary<String, Dictionary<string, bool>>();

        private static bool ENABLED = false;

        private ChartSettingsManager() { }
        public static ChartSettingsManager getInstance()
        {
            if (instance == null)
            {
                instance = new ChartSettingsManager();
            }
            return instance;
        }
        public void storeChartSettings(IStoreableChart chart)
        {
            if (ENABLED)
            {
                Dictionary<String, Boolean> settings = chart.getChartSettings();
                string key = chart.getChartKey();
                // A null key or null settings merges nothing, but the file is still rewritten.
                if (key != null && settings != null)
                {
                    if (!chartsdb.ContainsKey(key))
                    {
                        // The first store for a key keeps the chart's own dictionary object. Later
                        // stores merge entry by entry, so names missing from a later call keep
                        // their old values.
                        chartsdb[key] = settings;
                    }
                    else
                    {
                        foreach (KeyValuePair<string, bool> kv in settings)
                        {
                            chartsdb[key][kv.Key] = kv.Value;
                        }
                    }
                }
                store();
            }
        }
        public void loadChartSettings(IStoreableChart chart)
        {
            if (ENABLED)
            {
                Dictionary<String, Boolean> settings = null;
                string key = chart.getChartKey();
                if (key != null && chartsdb.TryGetValue(key, out settings))
                {
                    chart.loadChartSettings(settings);
                }
                else
                {
                    // A null or unknown key still hands the chart a dictionary, just an empty one.
                    chart.loadChartSettings(new Dictionary<String, Boolean>());
                }
            }
        }
        /// <summary>
        /// stores the current chartsdb to disk
        /// </summary>
        private void store()
        {
            if (DBPATH != null)
            {
                Stream s = null;
                try
                {
                    // FileMode.Create truncates any existing file. Any exception during the write
                    // is swallowed, and the stream is closed in finally.
                    s = new FileStream(DBPATH, FileMode.Create, FileAccess.Write);
                    byte[] b = objectToByte(chartsdb);
                    s.Write(b, 0, b.Length);
                }
                catch { }
                finally
                {
                    if (s != null)
                        s.Close();
                }
            }
        }
        /// <summary>
        /// loads the chartssettings's db form disk
        /// </summary>
        private void load()
        {
            if (DBPATH != null && File.Exists(DBPATH))
            {
                Stream s = null;
                try
                {
                    s = new FileStream(DBPATH, FileMode.Open, FileAccess.Read, FileShare.Read);
                    byte[] b = new byte[s.Length];
                    s.Read(b, 0, b.Length);
                    chartsdb = (Dictionary<String, Dictionary<String, bool>>)readObject(b, typeof(Dictionary<String, Dictionary<string, bool>>));
                }
                catch { }
                finally
                {
                    if (s != null)
                        s.Close();
                }
            }
        }
        /**
          * converts an byte array into an object 
          */
        public static Object readObject(byte[] b, Type type = null)
        {
            MemoryStream memStream = new MemoryStream(b);
            object obj = null;
            try
            {
                DataContractSerializer serializer = new DataContractSerializer(type);
                obj = serializer.ReadObject(memStream);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
            memStream.Close();
            return obj;
        }
        /*
         * Converts an object into an byte array. object must be serializeable
         */
        public static byte[] objectToByte(Object o)
        {
            DataContractSerializer serializer = new DataContractSerializer(o.GetType());
            MemoryStream memStream = new MemoryStream();
            serializer.WriteObject(memStream, o);
            byte[] b = memStream.ToArray();
            memStream.Close();
            return b;
        }
    }
}
