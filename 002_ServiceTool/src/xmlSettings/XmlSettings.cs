/*
 * Reads "config" elements from an XML file into lists of attribute names and values. It reads
 * either every config element, keyed by its ID attribute, or only the one whose ID matches. The
 * two constructors fill different fields: the one-argument form fills attributeList, which serves
 * the three-argument getAttribute and the config list methods. The two-argument form fills
 * attributeNames and attributeValues, which the two-argument getAttribute and the attribute list
 * methods use. A missing file leaves everything empty, so every lookup returns the default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;
using System.Windows.Forms;

namespace ServiceTool.xmlSettings
{
    class XmlSettings
    {
        /// <summary>
        /// Holds one config element; index is its position in attributeList, which
        /// getAttribute(configName, ...) uses to find it again.
        /// </summary>
        struct Settings
        {
            public int index;
            public string configName;
            public List<string> attributeNames;
            public List<string> attributeValues;
        };

        /// <summary>
        /// Grows by one element for each config element found by copying the old array, so the
        /// order follows the file.
        /// </summary>
        private Settings[] attributeList = new Settings[] { }; // start with empty list
        private List<string> attributeNames = new List<string>();
        private List<string> attributeValues = new List<string>();

        public XmlSettings(string filename)
        {
            // A missing ".xml" is appended, so "modems" becomes "modems.xml". The check is
            // case-sensitive, so "a.XML" becomes "a.XML.xml".
            if (!filename.EndsWith(".xml")) filename += ".xml";

            if (File.Exists(filename))
            {
                XmlReader xmlR = XmlReader.Create(filename);
                while (xmlR.Read())
                {
                    if (xmlR.NodeType == XmlNodeType.Element && xmlR.Name == "config")
                    {
                        if (xmlR.HasAttributes) // fix possible null reference exceptions
                        {
                            // create a new entry in the attribute array...
                            int listIndex = attributeList.Length;
                            Settings[] newAttributeList = new Settings[listIndex + 1];
                            for (int i = 0; i < listIndex; i++) newAttributeList[i] = attributeList[i];
                            newAttributeList[listIndex].index = listIndex;
                            newAttributeList[listIndex].configName = xmlR.GetAttribute("ID");
                            newAttributeList[listIndex].attributeNames = new List<string>();
                            newAttributeList[listIndex].attributeValues = new List<string>();
                            // The first MoveToNextAttribute moves to the first attribute in
                            // document order, and the loop starts from the second, so the first
                            // attribute is never stored. When ID is written first, only the
                            // remaining attributes are kept.
                            xmlR.MoveToNextAttribute(); //read all record attributes
                            while (xmlR.MoveToNextAttribute())
                            {
                                newAttributeList[listIndex].attributeNames.Add(xmlR.Name);
                                newAttributeList[listIndex].attributeValues.Add(xmlR.Value);
                            }
                            // Returning to the element lets Read continue with the next node.
                            xmlR.MoveToElement(); //Moves the reader back to the element node.
                            attributeList = newAttributeList;
                        }
                    }
                }
                xmlR.Close();
            }
        }

        public XmlSettings(string filename, string configID)
        {
            if (!filename.EndsWith(".xml")) filename += ".xml";
            if (File.Exists(filename))
            {
                XmlReader xmlR = XmlReader.Create(filename);
                while (xmlR.Read())
                {
                    if (xmlR.NodeType == XmlNodeType.Element && xmlR.Name == "config")
                    {
                        // Every matching config element appends to the same two lists, so if two
                        // elements share the ID, their attributes end up one after another.
                        if (xmlR.HasAttributes && xmlR.GetAttribute("ID") == configID) // fix possible null reference exceptions
                        {
                            if (xmlR.HasAttributes) // fix possible null reference exceptions
                            {
                                // just read the one record...
                                xmlR.MoveToNextAttribute(); //read all record attributes
                                while (xmlR.MoveToNextAttribute())
                                {
                                    attributeNames.Add(xmlR.Name);
                                    attributeValues.Add(xmlR.Value);
                                }
                                xmlR.MoveToElement(); //Moves the reader back to the element node.                            
                            }
                        }
                    }
                }
                xmlR.Close();
            }
        }
        public string getAttribute(string attributeName, string defaultReturnValue = null)
        { // get the matching value and return...
            // Matching is by prefix: the first stored name that starts with attributeName wins, so
            // "port" also matches "portSpeed" when it comes first. When built with the
            // one-argument constructor, the lists are empty, so the default is returned.
            int index = attributeNames.FindIndex(x => x.StartsWith(attributeName));
            if (index != -1)
                return attributeValues[index];
            else
                return defaultReturnValue;
        }

        public string getAttribute(string configName, string attributeName, string defaultReturnValue = null)
        { // get the matching value and return...
            int lIndex = -1; // configName id
            // The loop does not stop at the first hit, so with duplicate IDs the last one is used.
            foreach (Settings item in attributeList) if (item.configName == configName) lIndex = item.index;
            if (lIndex == -1) return defaultReturnValue;
            int index = attributeList[lIndex].attributeNames.FindIndex(x => x.StartsWith(attributeName));
            if (index != -1)
                return attributeList[lIndex].attributeValues[index];
            else
                return defaultReturnValue;
        }

        public List<string> getAttributeList()
        {
            // Returns the internal list itself, so changes made by the caller change what
            // getAttribute sees.
            return attributeValues;
        }

        public object[] getAttributesObject()
        {
            return attributeValues.Cast<object>().ToArray();
        }

        /// <summary>
        /// Names come in file order; a config element without an ID gives a null entry, because
        /// GetAttribute returns null for a missing attribute.
        /// </summary>
        public List<string> getConfigList()
        {
            List<string> s = new List<string>();
            for (int i = 0; i < attributeList.Length; i++) s.Add(attributeList[i].configName);
            return s;
        }
        public object[] getConfigObject()
        {
            List<string> s = new List<string>();
            for (int i = 0; i < attributeList.Length; i++) s.Add(attributeList[i].configName);
            return s.Cast<object>().ToArray();
        }
    }
}
