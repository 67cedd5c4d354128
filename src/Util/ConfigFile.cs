/*
 * A key/value config file in the program's base directory, kept as plain XML with one element per
 * entry: <config><item key="..." value="..." /></config>. Every change is saved at once.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace WechatTool.Util
{
    public class ConfigFile
    {
        private readonly string path;
        private readonly XDocument doc;

        private ConfigFile(string path, XDocument doc)
        {
            this.path = path;
            this.doc = doc;
        }

        /// <summary>
        /// Opens the file, or creates it with no entries when it is missing.
        /// </summary>
        public static ConfigFile LoadOrCreateFile(string fileName)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
            if (File.Exists(path))
            {
                return new ConfigFile(path, XDocument.Load(path));
            }
            ConfigFile file = new ConfigFile(path, new XDocument(new XElement("config")));
            file.doc.Save(path);
            return file;
        }

        /// <summary>
        /// False, with the default value, when the key is missing or its text does not convert to T.
        /// </summary>
        public bool TryParseConfigValue<T>(string key, out T value)
        {
            value = default(T);
            XElement item = FindItem(key);
            if (item == null)
            {
                return false;
            }
            try
            {
                value = (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString((string)item.Attribute("value"));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void AddOrSetConfigValue<T>(string key, T value)
        {
            string text = Convert.ToString(value, CultureInfo.InvariantCulture);
            XElement item = FindItem(key);
            if (item == null)
            {
                doc.Root.Add(new XElement("item", new XAttribute("key", key), new XAttribute("value", text)));
            }
            else
            {
                item.SetAttributeValue("value", text);
            }
            doc.Save(path);
        }

        private XElement FindItem(string key)
        {
            return doc.Root.Elements("item").FirstOrDefault(e => (string)e.Attribute("key") == key);
        }
    }
}
