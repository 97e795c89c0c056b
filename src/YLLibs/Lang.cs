using System;
using System.Collections.Generic;
using System.Windows;
using System.Xml;

namespace YLLibs
{
    /// <summary>
    /// The texts of one language file: &lt;lang&gt;&lt;item key="..."&gt;text&lt;/item&gt;...&lt;/lang&gt;.
    /// </summary>
    public class Lang
    {
        private Dictionary<string, string> items = new Dictionary<string, string>();

        public Lang(string xmlFile)
        {
            XmlDocument xd = new XmlDocument();
            xd.Load(xmlFile);
            foreach (XmlElement item in xd.SelectNodes("/lang/item"))
            {
                items[item.GetAttribute("key")] = item.InnerText;
            }
        }

        /// <summary>
        /// The text of key, or the key itself when the file lacks it.
        /// </summary>
        public string this[string key]
        {
            get
            {
                string text;
                return items.TryGetValue(key, out text) ? text : key;
            }
        }

        /// <summary>
        /// Sets the Header, Content or Text of each element named by a key "&lt;window class&gt;.&lt;x:Name&gt;",
        /// and the title from "&lt;window class&gt;.Title".
        /// </summary>
        public void ReplaceWindowStrings(Window w)
        {
            string prefix = w.GetType().Name + ".";
            foreach (KeyValuePair<string, string> item in items)
            {
                if (!item.Key.StartsWith(prefix))
                    continue;
                string name = item.Key.Substring(prefix.Length);
                object element = name == "Title" ? w : w.FindName(name);
                if (element == null)
                    continue;
                foreach (string property in new string[] { "Title", "Header", "Content", "Text" })
                {
                    System.Reflection.PropertyInfo pi = element.GetType().GetProperty(property);
                    if (pi != null && pi.CanWrite)
                    {
                        pi.SetValue(element, item.Value, null);
                        break;
                    }
                }
            }
        }
    }
}
