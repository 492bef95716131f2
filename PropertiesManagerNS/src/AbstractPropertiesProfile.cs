using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

using CustomDataStructures;
using EnvironmentVariables;
using PropertiesManagerNS.GUIElements;
using PropertiesManagerNS.PropertyItems;
using PropertiesManagerNS.Serialization;


namespace PropertiesManagerNS {
    /// <summary>
    /// Class that can be used to get a list of properties.
    /// Fields marked with a CollectionProperty attribute are grouped
    /// into collections by their grouping key.
    /// 
    /// Holds Collections of Key-Properties
    /// </summary>
    public abstract class AbstractPropertiesProfile : IEnumerable, IDisposable{


        protected Dictionary<string,PropertiesCollection> properties = new Dictionary<string,PropertiesCollection>();

        /// <summary>
        /// Event is fired when any value is changed
        /// </summary>
        public event ValueChangedEventHandler ValueChanged;

        private SoftwareVersionType softwareVersion;

        [CollectionProperty("Admin")]
        protected BoolProperty editable = new BoolProperty ( true, "Editable", "",SoftwareVersionType.Admin);

        /// <summary>
        /// Wether the properties has been changed
        /// </summary>
        public bool Changed {
            get { return _changed; }
        }
        /// <summary>
        /// Weather the status has been asked
        /// to be save
        /// </summary>
        public bool AskedToSave {
            get { return _asked; }
            set { _asked = value; }
        }

        /// <summary>
        /// Construuctor
        /// initializes values and inits itms and defaultScheme
        /// </summary>
        public AbstractPropertiesProfile () {
            // Runs before getSoftwareVersion and createDefaultSchema, so an override must not
            // depend on softwareVersion or on a saved file.
            init();
            // Read before createDefaultSchema, which swaps this value to Admin while it saves and
            // then puts it back.
            softwareVersion = getSoftwareVersion();
            createDefaultSchema();

        }

        /// <summary>
        /// Overwrite this method if initialization are required
        /// Will be called first in the constructor
        /// </summary>
        protected virtual void init () {
        }

        /// <summary>
        /// Yields KeyValuePair&lt;string, PropertiesCollection&gt; entries boxed as object, in the
        /// dictionary's order.
        /// </summary>
        public IEnumerator GetEnumerator() {
            foreach (KeyValuePair<string, PropertiesCollection> entry in properties) {
                yield return entry;
            }
        } // end GetEnumerator


        #region Collection ops
        /// <summary>
        /// Returns the existing collection for the key, so the display name and editable flag given
        /// here only count for the first field seen with that key.
        /// </summary>
        private PropertiesCollection getCollection (string collectionKey, String displayName) {
            if ( properties.ContainsKey(collectionKey)) {
                return properties[collectionKey];
            }
            // The collection takes the editable value current at creation; a later change to
            // editable does not reach collections already built.
            PropertiesCollection r = new PropertiesCollection (softwareVersion, displayName, collectionKey, editable.get());
            // Changes inside the collection come back through c_CollectionChanged, which sets
            // Changed and raises ValueChanged.
            r.ValueChanged += new ValueChangedEventHandler(c_CollectionChanged);
            properties.Add(collectionKey, r);
            return r;
        }
        public virtual void synchronize () {
        }
        public virtual void Dispose() {
            foreach (PropertiesCollection c in properties.Values) {
                c.dispose();
            }
            properties.Clear();

        }
        #endregion

        #region profile-dependend methods
        /// <summary>
        /// Returns the schemadir
        /// 
        /// </summary>
        /// <returns></returns>
        protected abstract String doGetSchemasDir ();

        /// <summary>
        /// Returns the softwareVersion
        /// </summary>
        /// <returns></returns>
        protected abstract SoftwareVersionType getSoftwareVersion ();

        /// <summary>
        /// Returns the name of the profile for the choice box
        /// </summary>
        /// <returns></returns>
        public abstract String getName ();

        /// <summary>
        /// Is used to decide wether to save new profiles to a default directorz
        /// or just have one profile which can be overwritten by the user
        /// </summary>
        /// <returns></returns>
        public abstract bool allowUserSchemas ();
        #endregion

        #region properties init and Compute

        /// <summary>
        /// Rebuilds every collection from the annotated fields; the old collections are disposed
        /// first, so references to them held elsewhere become stale.
        /// </summary>
        internal void initItems () {
            // Called before the old collections are disposed, so an override still sees the
            // current collections.
            synchronize();
            foreach( PropertiesCollection c in properties.Values) {
                c.dispose();
            }
            properties.Clear();

            Type type = this.GetType();
            FieldInfo[] fields = type.GetFields(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            // Sorted by field name so the order of insertion into the collections is the same on
            // every run, because GetFields gives no fixed order.
            fields = fields.OrderBy(x=>x.Name).ToArray();

            foreach (FieldInfo field in fields) {
                // Fields without a CollectionProperty attribute are left out, and so are annotated
                // fields whose value matches none of the types below.
                if (field.IsDefined(typeof(CollectionProperty), true)) {
                    object[] prop = field.GetCustomAttributes(typeof(CollectionProperty), true);
                    CollectionProperty coll = (CollectionProperty)prop[0];
                    object item = field.GetValue(this);
                    // Order matters: a derived property type must be tested before its base type,
                    // or it would be added through the base overload.
                    if ( item is DirectoryProperty ) {
                        DirectoryProperty p = (DirectoryProperty)item;
                        getCollection(coll.getGroupingKey(), coll.getCollectionName()).addProperty(ref p);
                    } else if ( item is StringParsingRuleProperty ) {
                        StringParsingRuleProperty p = (StringParsingRuleProperty)item;
                        getCollection(coll.getGroupingKey(), coll.getCollectionName()).addProperty(ref p);
                    } else if ( item is StringAutoFillProperty ) {
                        StringAutoFillProperty p = (StringAutoFillProperty)item;
                        getCollection(coll.getGroupingKey(), coll.getCollectionName()).addProperty(ref p);
                    } else if ( item is StringProperty ) {
                        StringProperty p = (StringProperty)item;
                        getCollection(coll.getGroupingKey(), coll.getCollectionName()).addProperty(ref p);
                    } else if ( item is DoubleProperty ) {
                        DoubleProperty p = (DoubleProperty)item;
                        getCollection(coll.getGroupingKey(), coll.getCollectionName()).addProperty(ref p);
                    } else if ( item is IntProperty ) {
                        IntProperty p = (IntProperty)item;
                        getCollection(coll.getGroupingKey(), coll.getCollectionName()).addProperty(ref p);
                    } else if ( item is BoolProperty ) {
                        BoolProperty p = (BoolProperty)item;
                        getCollection(coll.getGroupingKey(), coll.getCollectionName()).addProperty(ref p);
                    } else if ( item is ObjectProperty ) {
                        ObjectProperty p = (ObjectProperty)item;
                        // Object properties go through addObject instead of addProperty and pass
                        // ShowSubCollections on.
                        getCollection(coll.getGroupingKey(), coll.getCollectionName()).addObject(p, coll.ShowSubCollections);
                    } else if ( item is ObjectMultiSelectProperty ) {
                        ObjectMultiSelectProperty p = (ObjectMultiSelectProperty)item;
                        getCollection(coll.getGroupingKey(), coll.getCollectionName()).addProperty(ref p);
                    } else if ( item is ChoiceProperty ) {
                        ChoiceProperty p = (ChoiceProperty)item;
                        getCollection(coll.getGroupingKey(), coll.getCollectionName()).addProperty(ref p, coll.ShowSubCollections);
                    } else if ( item is EnumProperty ) {
                        EnumProperty p = (EnumProperty)item;
                        getCollection(coll.getGroupingKey(), coll.getCollectionName()).addProperty(ref p);
                    } else if ( item is StringChoiceProperty ) {
                        StringChoiceProperty p = (StringChoiceProperty)item;
                        getCollection(coll.getGroupingKey(), coll.getCollectionName()).addProperty(ref p);
                    }
                    
                }
            }
        }
        #endregion

        #region deSerialization Ops
        /// <summary>
        /// Loads the Profile from disk
        /// </summary>
        /// <param name="src"></param>
        /// <returns></returns>
        public static AbstractPropertiesProfile load (string src) {
            // Paths are kept with forward slashes; getSchemaName cuts the name at the last "/".
            src = src.Replace("\\", "/");
            AbstractPropertiesProfile r = ProfileSerializer.deserializeProfile(src);
            // A failed deserialize returns null, and no path is recorded.
            if (r != null) {
                r.fileDestination = src;
            }
            return r;
        }
        /// <summary>
        /// Returns a new instance read from disk; if there is no path, no file, or the file does
        /// not deserialize, returns this unchanged.
        /// </summary>
        public virtual AbstractPropertiesProfile reload () {
            if (fileDestination != null  && File.Exists(fileDestination)) {
                AbstractPropertiesProfile r = ProfileSerializer.deserializeProfile(fileDestination);
                if (r != null) {
                    r.fileDestination = fileDestination;
                    return r;
                }
            }
            return this;
        }
        public static void remove (string src) {
            if (File.Exists(src)) {
                // load can return null for an unreadable file, and then nothing is removed.
                AbstractPropertiesProfile r = load(src);
                if (r != null) {
                    r.remove();
                }
            }
            
        }
        /// <summary>
        /// Deletes the file only when the profile is editable; returns false and leaves the file in
        /// place otherwise.
        /// </summary>
        public bool remove () { 
            if ( this.editable.get()) {
                File.Delete( this.fileDestination );
                return true;
            }
            return false;
        }
        /// <summary>
        /// Saves the profile to the given path.
        /// </summary>
        /// <param name="dest"></param>
        public void saveAs (string dest) {
            // Keeps the real editable value so it can be restored after the write, also after a
            // failed one.
            bool pwdl = this.editable.get();
            try {
                dest = dest.Replace("\\","/");
                // Save file, but then reset values.
                // iff editable flag has not yet been set to true
                if (this.softwareVersion != SoftwareVersionType.Admin ) {
                    // Outside Admin the profile is written with editable set to true, and the
                    // in-memory value is reset afterwards.
                    editable.tmpSet(true);
                }
                // A failed write is printed and rethrown, so the caller learns of it and Changed
                // stays true.
                ProfileSerializer.serializeProfile(this, dest);
                this._changed = false;
                editable.tmpSet(pwdl);
            } catch ( Exception e) {
                Console.WriteLine(e);
                Console.WriteLine(e.StackTrace);
                editable.tmpSet(pwdl);
                throw;
            }
        }
        /// <summary>
        /// The version is raised to Admin only for this one set call, since editable is an
        /// Admin-level property.
        /// </summary>
        public void makeEditable () {
            SoftwareVersionType tmp = softwareVersion;
            softwareVersion = SoftwareVersionType.Admin;
            editable.set(true);
            softwareVersion = tmp;
        }
        public bool isEditable () {
            return this.editable.get();
        }

        /// <summary>
        /// Saves the profile.
        /// </summary>
        public void save() {
            try {
                // Non-editable profiles are saved only under the Admin version; if no path was
                // ever set, the factory default path is used.
                if ( this.editable.get() || this.softwareVersion == SoftwareVersionType.Admin) {
                    string dest = fileDestination != null 
                                  ? fileDestination 
                                  : defaultDestination();
                    ProfileSerializer.serializeProfile(this,dest);
                    this._changed = false;
                }
            } catch ( Exception e) {
                Console.WriteLine(e);
                Console.WriteLine(e.StackTrace);
                throw;
            }
        }
        #endregion

        /// <summary>
        /// Creates a non-editable profile at this.defaultDestination()
        /// if user schemas are allowed and none exists yet
        /// </summary>
        protected void createDefaultSchema () {
            // defaultDestination also creates the schemas folder and deletes an old "default.prop"
            // file in it.
            string dest = this.defaultDestination();
            if ( this.allowUserSchemas() && !System.IO.File.Exists(dest) ) {
                SoftwareVersionType t = this.softwareVersion;
                // Admin rights are needed here to set editable to false and to save the factory
                // profile; the caller's version is restored afterwards.
                this.softwareVersion = SoftwareVersionType.Admin;
                this.fileDestination = dest;
                // Marks the factory profile as protected; saveAs keeps this value because the
                // version is Admin at that point.
                this.editable.set(false);
                this.saveAs(dest);
                this.softwareVersion = t;
            }
        }

        
        /// <summary>
        /// Returns a printable tree of all visible settings of this profile.
        /// </summary>
        /// <returns></returns>
        public string makeProfileString () {
            // Rebuilds the collections first so the tree reflects the current field values.
            this.initItems();
            AsciiPrintTree root = new AsciiPrintTree("Settings Used: " + this.getSchemaName());

            foreach ( KeyValuePair<string, PropertiesCollection> entry in properties) {
                AsciiPrintTree node = new AsciiPrintTree(entry.Value.getDisplayName());
                List<AsciiPrintTree> subNodes = entry.Value.buildVisibleSubNodes();
                // Collections with no visible settings are left out of the tree completely, not
                // shown as empty nodes.
                if ( subNodes != null && subNodes.Count > 0) {
                    node.Nodes.AddRange(subNodes);
                    root.Nodes.Add(node);
                }
            }
            return root.Print(true);
        }

        /// <summary>
        /// Override and execute code that needs to run after all properties have been loaded
        /// is finished
        /// </summary>
        public virtual void OnFinishedLoading () {
        }

        /// <summary>
        /// Returns the directory which contains schema files
        /// </summary>
        /// <returns></returns>
        public string getSchemasDir () {
            // Unlike defaultDestination, this accepts null from doGetSchemasDir and then returns
            // null.
            string s = this.doGetSchemasDir();
            if (s != null && !Directory.Exists(s)) {
                Directory.CreateDirectory(s);
            }
            return s;
        }

        /// <summary>
        /// Returns the default destination for properties
        /// based on the version.
        /// </summary>
        /// <returns></returns>
        public virtual string defaultDestination () {
            string s = this.doGetSchemasDir();
            if (!Directory.Exists(s)) {
                Directory.CreateDirectory(s);
            }
            if ( File.Exists(s + "/default.prop") ) {
                File.Delete(s + "/default.prop");
            }
            return s + "/TELVOTRO Factory Settings.prop";
        }

        /// <summary>
        /// Returns the file name between the last "/" and the extension,
        /// or the factory settings name if user schemas are not allowed
        /// </summary>
        /// <returns></returns>
        public String getSchemaName () {
            if ( this.allowUserSchemas() && fileDestination != null) {
                string r = fileDestination.Substring(fileDestination.LastIndexOf("/") + 1);
                // Drops the last five characters, the length of ".prop"; e.g. "a/b/My Setup.prop"
                // gives "My Setup".
                r = r.Substring(0, r.Length - 5);
                return r;
            } else {
                return "TELVOTRO Factory Settings";
            }
        }


        // Some private variables
        private string fileDestination;
        private bool _changed = false;
        private bool _asked = false;
        /// <summary>
        /// Event Handler for the various properties
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void c_CollectionChanged (Object sender, ValueChangedEventArgs e) {
            // A profile without user schemas has only one file, so every change is written at
            // once.
            if (!allowUserSchemas()) {
                save();
            }
            _changed = true;
            // A new change clears AskedToSave so the user is asked again.
            _asked = false;
            if (ValueChanged != null) {
                ValueChanged(this, e);
            }
        }

        public static string[] getValidSchemaNamesList (string path, Type profileType) {
            AbstractPropertiesProfile[] pList = getValidSchemaList(path, profileType);
            string[] nameList = new string[pList.Length];

            // Names are in the same order as getValidSchemaList returns the profiles.
            for (uint i = 0; i < pList.Length; i++) {
                nameList[i] = pList[i].getSchemaName();
            }
            return nameList;
        }

        public static AbstractPropertiesProfile[] getValidSchemaList (string path, Type profileType) {
            List<AbstractPropertiesProfile> ret = new List<AbstractPropertiesProfile>();
            string[] schemas = Directory.GetFiles(path);
            for (int i = 0; i < schemas.Length; i++) {
                schemas[i] = schemas[i].Replace("\\", "/");
                try {
                    // Files still locked after the wait are skipped without an error.
                    if (FileUtil.waitForFileToGetAvailable(schemas[i], 5L)) {
                        AbstractPropertiesProfile temp = load(schemas[i]);
                        if (temp != null) {
                            // Only exact type matches are kept; subclasses of profileType are left
                            // out.
                            if ( temp.GetType().Equals(profileType) ) {
                                ret.Add(temp);
                            }
                        }
                    }
                } catch { continue; }
            }

            return ret.ToArray();
        }

        /// <summary>
        /// Makes a copy of the settings manager and returns it
        /// </summary>
        /// <returns></returns>
        public AbstractPropertiesProfile copy () {
            // Copies by writing to a fixed temp file and reading it back, so two copy calls
            // running at once would share that file.
            try {
                string dir = Path.GetTempPath().Replace("\\", "/");
                dir = dir + "tmp_settings_schema";
                saveAs(dir);
                AbstractPropertiesProfile r = PropertiesManagerNS.AbstractPropertiesProfile.load(dir);
                System.IO.File.Delete(dir);
                // The copy points at this profile's file, so saving the copy overwrites the
                // original's file.
                r.fileDestination = this.fileDestination;
                return r;
            } catch {

            }
            // On any failure this instance itself is returned, not a copy.
            return this;
        }
    } 
}
