using CachingFramework;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace GuiTemplates
{
    /// <summary>
    /// Form to display windows varying in size depending on screen resolution. Users can resize the window to their liking, and
    /// that resolution will be saved on close, and used the next time the form is openend.
    /// </summary>
    public class TELVOTROSmartSizeForm : System.Windows.Forms.Form
    {
        private string _id;
        /// <summary>
        /// Lazily falls back to the window caption as the key when no id was given. Once read, the
        /// caption at that moment is kept even if Text changes later.
        /// </summary>
        private string id { get {
                if (_id == null)
                {
                    _id = this.Text;
                }
                return _id;
            } }

        /// <summary>
        /// Empty constructor indicating the form will display on its default size
        /// </summary>
        public TELVOTROSmartSizeForm()
        {
            _id = null;
        }

        /// <summary>
        /// Consturctor indicating the display window should vary in size depending on screen resolution
        /// The Unique ID will be this's form's text/Header
        /// </summary>
        /// <param name="displayFraction"> Height and Width fractions of the screen the user wants their window to be displayed in. Saved and displayed per user.</param>
        public TELVOTROSmartSizeForm(string id, System.Nullable <SizeF> displayFraction = null)
        {
            // Only this constructor subscribes to FormClosing, so forms built with the empty
            // constructor never save their size.
            this.FormClosing += TELVOTROSmartSizeRadForm_FormClosing;
            _id = id;
            // A saved size always wins over displayFraction. The fraction only seeds an entry the
            // first time this id is seen.
            if (_id != null && displayFraction != null && !TELVOTROSmartFormManager.getInstance().Contains(this.id))
            {
                int height, width;
                System.Drawing.Rectangle screenRes = Screen.PrimaryScreen.Bounds;// get resolution
                // Example: on a 1920x1080 screen with fraction (0.5, 0.75), width is 960 and
                // height is 810. Values are truncated, not rounded.
                height = (int)(screenRes.Height * displayFraction.Value.Height);
                width = (int)(Screen.PrimaryScreen.Bounds.Width * displayFraction.Value.Width);
                // Writes the file right away, so the seeded size persists even if the form is
                // never shown.
                TELVOTROSmartFormManager.getInstance().setSize(this.id, new Size(width, height));
            }
        }

        /// <summary>
        /// Adjusting the size of the window based off of TELVOTROSmartFormManager's database.
        /// </summary>
        protected override void CreateHandle()
        {
            // ClientSize is applied after the handle exists, so it overrides any size set by the
            // designer or the constructor. Zero or negative stored sizes are ignored.
            base.CreateHandle();
            if (TELVOTROSmartFormManager.getInstance().Contains(this.id))
            {
                var size = TELVOTROSmartFormManager.getInstance().getSize(this.id);
                if (size.Width > 0 && size.Height > 0)
                {
                    this.ClientSize = size;
                }
            }
        }

        /// <summary>
        /// Serializes the size the user adjusted or created the window in for use for other windows.
        /// </summary>
        private void TELVOTROSmartSizeRadForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Saves the size even when closing is cancelled or the form is minimized. With no id,
            // the key comes from the caption.
            TELVOTROSmartFormManager.getInstance().setSize(this.id, this.ClientSize);
        }

        /// <summary>
        /// Replaces the shared manager and reloads from the new path. Call this before any smart
        /// form is built, or earlier forms will have read from the default file.
        /// </summary>
        public static void setSmartFormDBPath(string path)
        {
            TELVOTROSmartFormManager.setSmartFormDBPath(path);
        }

        /// <summary>
        /// Storing the sizes of forms for the users.
        /// </summary>
        internal class TELVOTROSmartFormManager
        {
            /// <summary>
            /// A single shared instance with no locking; it is expected to be used from the UI
            /// thread.
            /// </summary>
            private static TELVOTROSmartFormManager instance;
            private Dictionary<string, Size> db = new Dictionary<string, Size>();
            private string path;

            /// <summary>
            /// Loads the content of the forms database file.
            /// </summary>
            /// <param name="path"></param>
            private TELVOTROSmartFormManager(string path)
            {
                this.path = path;
                this.load();
            }

            public static void setSmartFormDBPath(string path)
            {
                instance = new TELVOTROSmartFormManager(path);
            }

            /// <summary>
            /// Singleton desgin to make getting this managger easy.
            /// </summary>
            /// <returns> Instance of this SmartSizeForm, creating one if it has not been done already. </returns>
            public static TELVOTROSmartFormManager getInstance()
            {
                if (instance == null)
                {
                    instance = new TELVOTROSmartFormManager(getDefaultLocation());
                }
                return instance;
            }

            /// <summary>
            /// Whether or not the dictionary database contains a key with specified id
            /// </summary>
            public bool Contains(string id)
            {
                return db.ContainsKey(id);
            }

            /// <summary>
            /// The size to use with a certain form with a specified identification 
            /// </summary>
            public Size getSize(string id)
            {
                // Throws KeyNotFoundException when the id is absent, so callers check Contains
                // first.
                return db[id];
            }

            /// <summary>
            /// Updates and serializes changes to the size of user preference for different windows
            /// </summary>
            public void setSize(string id, Size size)
            {
                // Every change rewrites the whole file, truncating it through FileMode.Create.
                db[id] = size;
                this.serialize();
            }

            private void serialize()
            {
                using (FileStream stream = new FileStream(this.path, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    byte[] output = BinaryConverter.objectToByte(db);
                    stream.Write(output, 0, output.Length);
                }
            }
            private void load()
            {
                // OpenOrCreate means the first run creates an empty file. That empty input is
                // assumed to come back as null and is replaced below.
                using (FileStream stream = new FileStream(this.path, FileMode.OpenOrCreate, FileAccess.Read, FileShare.Read))
                {
                    MemoryStream ms = new MemoryStream();
                    stream.CopyTo(ms);
                    byte[] input = ms.ToArray();
                    ms.Close();
                    db = (Dictionary<string, Size>)BinaryConverter.readObject(input, typeof(Dictionary<string, Size>));
                }
                if (db == null)
                {
                    db = new Dictionary<string, Size>();
                }
            }

            /// <summary>
            /// Default location of this forms databse file, on users computer.
            /// </summary>
            private static string getDefaultLocation()
            {
                // The folder is created so that the later FileStream open does not fail on a
                // missing directory.
                string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + "/TELVOTROSmartForms";
                if (!System.IO.Directory.Exists(path))
                {
                    System.IO.Directory.CreateDirectory(path);
                }
                return path + "/forms.dat";
            }
        }
    }
}
