/*
 * Base for items edited through a SemiEditableTextBox. The constructor fills the box with the
 * initial text, getControlElement hands it out, and subclasses implement validate to turn typed
 * text into the text to show. Dispose releases the box once and nulls it, so repeated calls do
 * nothing.
 */
using System.Windows.Forms;
using EnvironmentVariables;
using PropertiesManagerNS.GUIElements;

namespace PropertiesManagerNS.PropertyItems
{
    abstract class AbstractTextBoxPropertyItem : AbstractPropertyItem
    {
        private SemiEditableTextBox textBox;

        public AbstractTextBoxPropertyItem(string value, string description, SoftwareVersionType softwareVersion, bool editable, string sortingKey) 
            : base(description, softwareVersion, editable, sortingKey)
        {
            textBox = new SemiEditableTextBox(this);
            textBox.Text = value.ToString();
        }

        public override Control getControlElement()
        {
            return textBox;
        }

        public override void Dispose()
        {
            if (textBox != null)
            {
                textBox.Dispose();
                textBox = null;
            }
        }

        public abstract string validate(string value);
    }
}
