/*
 * Builds a window holding one properties panel for a sample profile. The constructor first creates
 * the form's components. It then builds a fresh DefaultProfile and replaces it with the one
 * ProfileSerializer reads back, if that read returns non-null. Finally it docks a
 * PropertiesProfilePanel so it fills the form. DefaultProfile declares its settings as attributed
 * fields grouped by category name, and it fills its one ChoiceProperty in the constructor with
 * instances of the nested selection-method classes, whose ToString results act as display labels.
 */
using PropertiesManagerNS.GUIElements;
using PropertiesManagerNS.Serialization;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace PropertiesManagerNS
{
    partial class Form1 : Form
    {
        private System.ComponentModel.IContainer components;
        private string[] keys =
        {
            "Peak Detection",
            "RT Recalibration",
            "Preprocessing",
            "Scoring",
            "Validation",
            "Logging",
            "Generel",
            "Analysis",
            "Pipeline",
        };

        /// <summary>
        /// Selection-method options have no behaviour here; each overrides ToString so the choice
        /// list shows a readable label.
        /// </summary>
        public class FIFO : SelectionMethod
        {
            public override string ToString()
            {
                return "FIFO";
            }
        }
        public class NONE : SelectionMethod
        {
            /// <summary>
            /// Unlike the other two options, NONE carries its own string property field with a
            /// non-empty default.
            /// </summary>
            public StringProperty username = new StringProperty("jdoe", "Username", null, EnvironmentVariables.SoftwareVersionType.All);

            public override string ToString()
            {
                return "NONE";
            }
        }

        public class FILO : SelectionMethod
        {
            public override string ToString()
            {
                return "FILO";
            }
        }


        public Form1()
        {
            InitializeComponent();
            // Fallback profile, kept when deserialization yields null.
            AbstractPropertiesProfile profile = new DefaultProfile();

            // The cast throws InvalidCastException if the deserializer returns a non-null object
            // that is not a DefaultProfile.
            var gen = (DefaultProfile)ProfileSerializer.deserializeProfile("text.txt");
            if (gen != null)
                profile = gen;
            // The profile is wrapped in a one-element array, and the version type and three flags
            // are handed to the panel unchanged.
            PropertiesProfilePanel panel = new PropertiesProfilePanel(new AbstractPropertiesProfile[1] { profile }, EnvironmentVariables.SoftwareVersionType.Basic, true, true, false);
            panel.Dock = DockStyle.Fill;
            this.Controls.Add(panel);
        }

        public class DefaultProfile : AbstractPropertiesProfile
        {
            /// <summary>
            /// Each field is tagged with a category name: these five share "Preprocessing" and the
            /// last two "Management".
            /// </summary>
            [CollectionProperty("Preprocessing", null, true)]
            ChoiceProperty selectionMethod;
            [CollectionProperty("Preprocessing", null, true)]
            IntProperty p1 = new IntProperty(4, "Processors to use:");
            [CollectionProperty("Preprocessing", null, true)]
            StringProperty username = new StringProperty("", "Username", null, EnvironmentVariables.SoftwareVersionType.All);
            [CollectionProperty("Preprocessing", null, true)]
            DoubleProperty mzWindow = new DoubleProperty(2.5, "MZ Window");
            [CollectionProperty("Preprocessing", null, true)]
            DoubleProperty mzWindow2 = new DoubleProperty(1.5, "MZ Window 2");

            [CollectionProperty("Management", null, true)]
            DoubleProperty buffer = new DoubleProperty(5.1, "Buffer");
            [CollectionProperty("Management", null, true)]
            BoolProperty multicore = new BoolProperty(true, "Use Multicore");
            /// <summary>
            /// selectionMethod has no initializer, so it is assigned here with NONE as the initial
            /// value and all three options offered in the order NONE, FILO, FIFO.
            /// </summary>
            public DefaultProfile() : base()
            {
                var none = new NONE();
                var filo = new FILO();
                var fifo = new FIFO();
                var tmpobj = new List<object> { none, filo, fifo };
                selectionMethod = new ChoiceProperty(none, "Selection Method", null, tmpobj.ToArray(), EnvironmentVariables.SoftwareVersionType.All);
            }

            protected override void init()
            {
            }

            protected override EnvironmentVariables.SoftwareVersionType getSoftwareVersion()
            {
                return EnvironmentVariables.SoftwareVersionType.Any;
            }

            public override string defaultDestination()
            {
                return "test.prop";
            }

            public override string getName()
            {
                return "General Properties";
            }
            public override bool allowUserSchemas()
            {
                return true;
            }

            protected override String doGetSchemasDir()
            {
                return "";
            }
        }

        /// <summary>
        /// Standard designer pattern: components is disposed only on explicit disposal, not from
        /// the finalizer path.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Text = "Form1";
        }
    }
}
