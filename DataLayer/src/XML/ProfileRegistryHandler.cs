/*
 * Reads and edits a registry XML file listing reference profiles, each a profile element with an
 * index attribute and filename and active children. Every method parses the file afresh through
 * DOMParser, and the editing methods save the whole document back after changing it, so calls see
 * each other's writes only through the file. IOExceptions are swallowed by the writers and turn
 * into a null result when reading.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using EnvironmentVariables.XML;
using DataLayer.XML;

namespace DataLayer.XML
{
    public class ProfileRegistryHandler
    {
        private readonly string profileRegistryXMLFile;
        public ProfileRegistryHandler(string xmlFile)
        {
            this.profileRegistryXMLFile = xmlFile;
        }

        /// <summary>
        /// Returns null rather than an empty list when the file cannot be read; a profile missing
        /// its filename or active child, or with an active value Boolean.Parse rejects, throws
        /// instead.
        /// </summary>
        public List<ReferenceProfile> readProfileRegistry()
        {
            List<ReferenceProfile> profileInfo = new List<ReferenceProfile>();

            try
            {
                DOMParser parser = new DOMParser(this.profileRegistryXMLFile);
                XmlNodeList registeredProfileNodes = parser.fetchNodeList("/profiles/profile");

                foreach (XmlNode profileNode in registeredProfileNodes)
                {
                    XmlNode fileName = profileNode.SelectSingleNode("./filename");
                    String filename = fileName.InnerText;
                    XmlNode active = profileNode.SelectSingleNode("./active");
                    Boolean act = Boolean.Parse(active.InnerText);
                    ReferenceProfile profil = new ReferenceProfile(filename, act);
                    profileInfo.Add(profil);
                }
            }
            catch (IOException)
            {
                return null;
            }

            return profileInfo;
        }

        /// <summary>
        /// Maps each profile file name to its active flag, giving an empty dictionary when the
        /// registry could not be read; two profiles with the same file name make Dictionary.Add
        /// throw.
        /// </summary>
        public Dictionary<string, Boolean> getProfileDict()
        {
            List<ReferenceProfile> profiles = readProfileRegistry();
            Dictionary<string, Boolean> dict = new Dictionary<string, bool>();
            if (!(profiles == null || profiles.Equals(String.Empty)))
            {
                foreach (ReferenceProfile profile in profiles)
                {

                    dict.Add(profile.Name, profile.Active);
                }
            }

            return dict;
        }

        /// <summary>
        /// The new profile is appended after existing ones without checking for an entry with the
        /// same file name or index; active is stored as given, so it must be text Boolean.Parse
        /// accepts for later reads.
        /// </summary>
        public void addProfile(String filename, String index, String active = "true")
        {
            try
            {
                DOMParser parser = new DOMParser(this.profileRegistryXMLFile);
                XmlDocument doc = parser.getDoc();

                XmlNode root = doc.SelectSingleNode("/profiles");

                XmlNode profile = doc.CreateNode(XmlNodeType.Element, "profile", null);
                XmlAttribute attribute = doc.CreateAttribute("index");
                attribute.Value = index;
                profile.Attributes.Append(attribute);

                XmlNode profileName = doc.CreateElement("filename");
                profileName.InnerText = filename;
                XmlNode isActive = doc.CreateElement("active");
                isActive.InnerText = active;

                profile.AppendChild(profileName);
                profile.AppendChild(isActive);
                root.AppendChild(profile);
                parser.saveDoc();
            }
            catch (IOException)
            {
            }
        }
        /// <summary>
        /// Every profile whose file name equals profileName, compared case-sensitively, gets the
        /// new status; Boolean.ToString writes True or False, which readProfileRegistry parses
        /// back.
        /// </summary>
        public void editProfileStatuss(String profileName, Boolean status)
        {
            try
            {
                DOMParser parser = new DOMParser(this.profileRegistryXMLFile);
                XmlNodeList modificationNodes = parser.fetchNodeList("/profiles/profile");

                foreach (XmlNode modificationNode in modificationNodes)
                {
                    XmlNode modificationName = modificationNode.SelectSingleNode("./filename");
                    String modName = modificationName.InnerText;
                    if (modName.Equals(profileName))
                    {
                        XmlNode active = modificationNode.SelectSingleNode("./active");
                        active.InnerText = status.ToString();
                    }
                }
                // The document is saved even when no profile matched.
                parser.saveDoc();
            }
            catch (IOException)
            {
            }
        }

        /// <summary>
        /// Removes each profile whose file name matches exactly and saves the result.
        /// </summary>
        public void deleteProfiles(String profileName)
        {
            try
            {
                DOMParser parser = new DOMParser(this.profileRegistryXMLFile);
                XmlNodeList modificationNodes = parser.fetchNodeList("/profiles/profile");
                foreach (XmlNode modificationNode in modificationNodes)
                {
                    XmlNode modificationName = modificationNode.SelectSingleNode("./filename");
                    String modName = modificationName.InnerText;
                    if (modName.Equals(profileName))
                    {
                        parser.removeNode(modificationNode);
                    }
                }
                parser.saveDoc();
            }
            catch (IOException)
            {
            }
        }

    }
}
