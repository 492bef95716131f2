/*
 * Maps names to images stored in the application's resources or on disk, and hands them to the
 * interface as Image or Icon objects. The static string fields are the resource names. Callers
 * pass one of them to getIconFromResourceAsImage, getImageFromResource or getIconFromResource,
 * which look it up in the generated resource manager and cast the result. Image results go through
 * the Resize extension with the requested size. getIconFromResourceAsImage reuses
 * getIconFromResource and resizes only when a positive width is given. Nothing is cached, so each
 * call creates a new object.
 */
using System;
using System.Drawing;
using EnvironmentVariables;

namespace SearchEngine_GUI
{
    class IconHandler
    {
        /// <summary>
        /// Paired keys: for each menu page, MasterForm passes the plain key first and the _S key
        /// second to AddMenuPanel.
        /// </summary>
        public static readonly String ABOUTVIEW_ICO_KEY = "ABOUTVIEW_ICO";
        public static readonly String ABOUTVIEW_S_ICO_KEY = "ABOUTVIEW_ICO_S";

        public static readonly String PROPERTIESVIEW_S_ICO_KEY = "PROPERTIESVIEW_ICO_S";
        public static readonly String PROPERTIESVIEW_ICO_KEY = "PROPERTIESVIEW_ICO";

        public static readonly String REPORTVIEW_ICO_KEY = "REPORTVIEW_ICO";
        public static readonly String REPORTVIEW_S_ICO_KEY = "REPORTVIEW_ICO_S";

        public static readonly String REVIEWVIEW_ICO_KEY = "REVIEWVIEW_ICO";
        public static readonly String REVIEWVIEW_S_ICO_KEY = "REVIEWVIEW_ICO_S";

        public static readonly String PREPAREVIEW_ICO_KEY = "PREPAREVIEW_ICO";
        public static readonly String PREPAREVIEW_S_ICO_KEY = "PREPAREVIEW_ICO_S";

        public static readonly String PIPEVIEW_S_ICO_KEY = "PIPELINEVIEW_ICO_S";
        public static readonly String PIPEVIEW_ICO_KEY = "PIPELINEVIEW_ICO";

        public static readonly String QCVIEW_S_ICO_KEY = "QCVIEW_ICO_S";
        public static readonly String QCVIEW_ICO_KEY = "QCVIEW_ICO";

        public static readonly String PAPVIEW_S_ICO_KEY = "PAP_ICO_S";
        public static readonly String PAPVIEW_ICO_KEY = "PAP_ICO";

        public static readonly String SETVIEW_ICO_KEY = "SETVIEW_ICO";
        public static readonly String SETVIEW_S_ICO_KEY = "SETVIEW_ICO_S";

        public static readonly String QC_LC_ICO_KEY = "TREE_LC_ICO";
        public static readonly String QC_SP_ICO_KEY = "TREE_SP_ICO";
        public static readonly String QC_EI_ICO_KEY = "TREE_EI_ICO";
        public static readonly String QC_MS_ICO_KEY = "TREE_MS_ICO";

        public static readonly String LOGVIEW_ICO_KEY = "LOGVIEW_KEY";

        public static readonly String ABOUT_SPECTRONAUT_KEY = "ABOUT_SPECTRONAUT";
        public static readonly String SPECTRONAUT_LOGO_BIG = "SPECTRONAUT";
        public static readonly String SPECTRONAUT_LOGO_KEY = "SPECTRONAUT_LOGO";

        public static readonly String TREE_ELUTIONGROUP_DARKGREEN_KEY = "Transition_Group_darkGreen";
        public static readonly String TREE_ELUTIONGROUP_GREEN_KEY = "Transition_Group_green";
        public static readonly String TREE_ELUTIONGROUP_YELLOW_KEY = "Transition_Group_yellow";
        public static readonly String TREE_ELUTIONGROUP_ORANGE_KEY = "Transition_Group_orange";
        public static readonly String TREE_ELUTIONGROUP_RED_KEY = "Transition_Group_red";
        /// <summary>
        /// Holds the same resource name as TREE_ELUTIONGROUP_ICO_KEY below, so both fields load the
        /// same image.
        /// </summary>
        public static readonly String TREE_ELUTIONGROUP_KEY = "TREE_ELUTIONGROUP_ICO";

        public static readonly String TREE_EDITED_HAND_KEY = "EDITED_HAND_GREY_ICO";

        public static readonly String TREE_EG_GREEN_KEY = "TREE_EG_GREEN";
        public static readonly String TREE_EG_YELLOW_KEY = "TREE_EG_YELLOW";
        public static readonly String TREE_EG_RED_KEY = "TREE_EG_RED";
        public static readonly String TREE_EG_GREY_KEY = "TREE_EG_GREY";
        public static readonly String TREE_EG_DECOY_KEY = "TREE_EG_DECOY";

        public static readonly String TREE_SWATH_ICO_KEY = "TREE_SWATH_ICO";
        public static readonly String TREE_SPECTRUM_ICO_KEY = "TREE_SPECTRUM_ICO";
        public static readonly String TREE_RUN_ICO_KEY = "TREE_RUN_ICO";
        public static readonly String TREE_PROTEIN_ICO_KEY = "TREE_PROTEINGROUP_ICO";
        public static readonly String TREE_ELUTIONGROUP_ICO_KEY = "TREE_ELUTIONGROUP_ICO";
        public static readonly String TREE_TRANSITIONGROUP_ICO_KEY = "TREE_TRANSITIONGROUP_ICO";
        public static readonly String TREE_TRANSITION_ICO_KEY = "TREE_TRANSITION_ICO";
        public static readonly String TREE_TRANSITION_GREY_ICO_KEY = "TREE_TRANSITION_GREY_ICO";
        public static readonly String TREE_IRTKIT_ICO_KEY = "TREE_IRTKIT_ICO";
        public static readonly String TREE_TRANSFERKIT_ICO_KEY = "TREE_TRANSFERKIT_ICO";
        public static readonly String TREE_IRT_KIT_ICO_KEY = "TREE_IRT_KIT_ICO";

        public static readonly String ACCEPTED_ICO_KEY = "ACCEPTED_ICO";
        public static readonly String REJECTED_ICO_KEY = "REJECTED_ICO";
        public static readonly String WARNING_ICO_KEY = "WARNING_ICO";

        public static readonly String REPORT_ELUTIONGROUP_ICO_KEY = "REPORT_ELUTIONGROUP_ICO";
        public static readonly String REPORT_TRANSITIONGROUP_ICO_KEY = "REPORT_TRANSITIONGROUP_ICO";
        public static readonly String REPORT_RUN_ICO_KEY = "REPORT_RUN_ICO";

        public static readonly String SPECTRODIVE_FILE_ICO_KEY = "SPECTRODIVE_FILE_ICO";

        public static readonly String SPECTRONAUT_FILE_ICO_KEY = "SPECTRONAUT_FILE_ICO_48";
        public static readonly String SPECTRONAUT_FILE_ICO_32_KEY = "SPECTRONAUT_FILE_ICO_32";
        public static readonly String SPECTRONAUT_FILE_ICO_24_KEY = "SPECTRONAUT_FILE_ICO_24";
        public static readonly String DOWN_RED_ICO_KEY = "DOWN_RED";
        public static readonly String UP_RED_ICO_KEY = "UP_RED";
        public static readonly String DOWN_BLUE_ICO_KEY = "DOWN_BLUE";
        public static readonly String UP_BLUE_ICO_KEY = "UP_BLUE";

        public static readonly String ABOUT_SMALL_ICO_KEY = "ABOUT_SMALL_ICO";

        public static readonly String FASTA_FILE_KEY = "FASTA_FILE_ICO";

        public static readonly String GENESIS_KEY = "GENESIS_ICO";
        public static readonly String SEARCH_KEY = "SEARCH_ICO";


        /// <summary>
        /// Reads an icon file from disk, converts it to a bitmap and sizes it with Resize. The Icon
        /// constructor throws if path does not name a readable icon file.
        /// </summary>
        public static Image getIcon(String path, int? width, int? height)
        {
            Image tmp = new Icon(path).ToBitmap();
            return tmp.Resize(width, height);
        }

        public static Image getImageFromResource(String name, int? width = null, int? height = null) {
            // GetObject returns the resource as an object. The Bitmap cast throws
            // InvalidCastException when the name refers to a resource of another type, such as an
            // Icon.
            Image tmp = (Bitmap)SearchEngine_GUI.Properties.Resources.ResourceManager.GetObject(name);
            return tmp.Resize(width, height);
        }

        /// <summary>
        /// A width of zero or less returns the icon at its stored size. A positive width gives a
        /// square image, so width 16 asks Resize for 16 by 16.
        /// </summary>
        public static Image getIconFromResourceAsImage(String name, int width = 0) {
            Icon tmp = getIconFromResource(name);
            if (width > 0) {
                // The Icon is converted with ToBitmap first because Resize is applied to Image
                // values, as elsewhere in this class.
                return tmp.ToBitmap().Resize(width, width);
            }
            return tmp.ToBitmap();
        }

        public static Icon getIconFromResource(String name)
        {
            // Works only for resources stored as Icon; a Bitmap under the same name makes this
            // cast throw.
            Icon tmp = (Icon)SearchEngine_GUI.Properties.Resources.ResourceManager.GetObject(name);
            return tmp;
        }

        public static Image getImage(String path, int? width, int? height)
        {
            // Image.FromFile throws FileNotFoundException when path is missing, and
            // OutOfMemoryException when the file is not a supported image format.
            Image tmp = Image.FromFile(path);
            return tmp.Resize(width, height);
        }

    }
}
