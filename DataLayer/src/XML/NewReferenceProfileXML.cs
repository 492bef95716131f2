/*
 * Writes a new, empty reference profile document whose only element is an rtpeptides root to the
 * destination path given at construction.
 */
using EnvironmentVariables.XML;

namespace DataLayer.XML
{
    public class NewReferenceProfileXML
    {
        private string destination;

        private string profileName;

        private string index;

        private string active;

        public NewReferenceProfileXML(string profileName,string index, string active, string destination)
        {
            this.destination = destination;
            this.profileName = profileName;
            this.active = active;
            this.index = index;
        }

        public void createXML()
        {
            try
            {

                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                System.Xml.XmlElement root = doc.CreateElement("rtpeptides");
                doc.AppendChild(root);

                // Any failure while building or saving is swallowed, so a caller cannot tell
                // whether the file was written.
                doc.Save(this.destination);
            }
            catch
            {
            }
        }

        public void registerProfile()
        {
        }

    }
}
