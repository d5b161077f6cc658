/*
 * Turns an XML resource into a collection of in-app documents, each made of pages of paragraph and
 * sprite elements. One forward-only XmlReader is passed down the levels: each PopulateFromXml
 * reads until its own end tag and then returns, so the caller carries on from there. Documents are
 * stored under a name_language key, and the one-argument lookup uses EN. The ToString methods
 * build a plain-text dump of the whole tree.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using com.alremex.meat;
using com.alremex.meat.gameutil;

namespace com.alremex.generic
{
    public class InAppDoc
    {

        public InAppDoc(String name, String language)
        {
            Pages = new List<InAppDocPage>();
            this.Name = name;
            this.Language = language;
        }

        public void AddPage(InAppDocPage page)
        {
            Pages.Add(page);
        }

        public List<InAppDocPage> Pages { get; private set; }

        public bool ShowTitle { get; set; }

        public bool ShowPageNumbers { get; set; }

        /// <summary>
        /// Expects the reader just past a doc start tag. Each page start tag is handed to the page,
        /// which reads up to its own end tag, and the method returns at the closing doc tag.
        /// </summary>
        public void PopulateFromXml(XmlReader reader)
        {
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (reader.Name.Equals("page"))
                        {
                            InAppDocPage page = new InAppDocPage();
                            page.Title = reader["title"];
                            if (reader["spacing"] != null)
                            {
                                // int.Parse throws FormatException on a non-numeric value. Nothing
                                // here catches it, so it leaves FromXml.
                                page.Spacing = int.Parse(reader["spacing"]);
                            }
                            page.PopulateFromXml(reader);
                            this.AddPage(page);
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (reader.Name.Equals("doc"))
                        {
                            return;
                        }
                        break;
                }
            }
        }


        public string Title { get; set; }
        public string Name { get; private set; }
        public string Language { get; private set; }
        public int NPages
        {
            get
            {
                return Pages.Count;
            }
        }

        /// <summary>
        /// Pages are numbered from 1 in the dump.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("DOCUMENT: ");
            sb.Append("'" + Name + "'\t");
            sb.Append("LANGUAGE: ");
            sb.Append(Language);
            sb.Append("\n\n");
            int i = 1;
            foreach (InAppDocPage p in Pages)
            {
                sb.Append("PAGE ");
                sb.Append(i.ToString());
                sb.Append("\n");
                sb.Append(p.ToString());
                ++i;
            }
            return sb.ToString();
        }

    }

    public class InAppDocPage
    {
        public InAppDocPage()
        {
            this.Elements = new List<InAppDocElement>();
            // int.MinValue marks a page whose spacing attribute was absent.
            this.Spacing = int.MinValue;
        }

        public void AddElement(InAppDocElement element)
        {
            this.Elements.Add(element);
        }

        public List<InAppDocElement> Elements { get; private set; }

        public int Spacing { get; set; }

        /// <summary>
        /// Both para and sprite elements go through InAppDocElement.FromXml, and a null result is
        /// dropped. Other elements are skipped, and the method returns at the closing page tag.
        /// </summary>
        public void PopulateFromXml(XmlReader reader)
        {
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (reader.Name.Equals("para"))
                        {
                            InAppDocElement ide = InAppDocElement.FromXml(reader);
                            if (ide != null)
                            {
                                this.AddElement(ide);
                            }
                        }
                        else if (reader.Name.Equals("sprite"))
                        {
                            InAppDocElement ide = InAppDocElement.FromXml(reader);
                            if (ide != null)
                            {
                                this.AddElement(ide);
                            }
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (reader.Name.Equals("page"))
                        {
                            return;
                        }
                        break;
                }
            }
        }

        public string Title { get; set; }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (InAppDocElement ide in Elements)
            {
                switch (ide.Type)
                {
                    case InAppDocElementType.Text:
                        sb.Append(ide.Content);
                        sb.Append("\n\n");
                        break;
                    case InAppDocElementType.Sprite:
                        sb.Append("SPRITE: ");
                        sb.Append(ide.Content);
                        sb.Append("\n\n");
                        break;
                }
            }
            return sb.ToString();
        }
    }

    public class InAppDocElement
    {
        public InAppDocElement(InAppDocElementType type, string content)
        {
            this.Type = type;
            this.Content = content;
        }

        public InAppDocElementType Type { get; private set; }
        public string Content { get; private set; }
        public int MarginTop { get; set; }
        public int MarginBottom { get; set; }

        /// <summary>
        /// Margins are read before any Read call, because once the reader moves to the paragraph's
        /// text node the element's attributes are no longer available. A missing margin attribute
        /// leaves 0.
        /// </summary>
        public static InAppDocElement FromXml(XmlReader reader)
        {
            InAppDocElementType type;
            InAppDocElement ide;
            int mt = 0;
            int mb = 0;
            if (reader["margintop"] != null)
            {
                mt = int.Parse(reader["margintop"]);
            }
            if (reader["marginbottom"] != null)
            {
                mb = int.Parse(reader["marginbottom"]);
            }
            if (reader.Name.Equals("para"))
            {
                type = InAppDocElementType.Text;
                // An empty paragraph, or one whose first child is not text, produces null and is
                // dropped by the page. After the text node is read, the page loop reaches the
                // paragraph's end tag, which it ignores.
                if (reader.IsEmptyElement)
                {
                    return null;
                }
                reader.Read();
                if (reader.NodeType != XmlNodeType.Text)
                {
                    return null;
                }
                String content = reader.Value.Trim();
                ide = new InAppDocElement(type, content);
            }
            else if (reader.Name.Equals("sprite"))
            {
                type = InAppDocElementType.Sprite;
                // Takes its content from the name attribute, which is null if the attribute is
                // absent.
                String content = reader["name"];
                ide = new InAppDocElement(type, content);
            }
            else
            {
                return null;
            }
            ide.MarginTop = mt;
            ide.MarginBottom = mb;
            return ide;
        }
    }

    public class InAppDocCollection
    {
        /// <summary>
        /// Keyed by name + "_" + language, for example "help_EN".
        /// </summary>
        private Dictionary<String, InAppDoc> docs;

        public InAppDocCollection()
        {
            docs = new Dictionary<String, InAppDoc>();
        }

        /// <summary>
        /// A missing name becomes "" and a missing language becomes "EN", so a doc with name "help"
        /// and no language is stored as "help_EN". Two docs with the same key make Dictionary.Add
        /// throw ArgumentException.
        /// </summary>
        public void PopulateFromXml(XmlReader reader)
        {
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (reader.Name.Equals("doc"))
                        {
                            string name = null;
                            string language = null;
                            try
                            {
                                name = reader["name"];
                            }
                            catch (Exception)
                            {
                            }
                            if (name == null)
                            {
                                name = "";
                            }
                            try
                            {
                                language = reader["language"];
                            }
                            catch (Exception)
                            {
                            }
                            if (language == null)
                            {
                                language = "EN";
                            }
                            InAppDoc doc = new InAppDoc(name, language);
                            doc.Title = reader["title"];
                            if (reader["showpagenumbers"] != null)
                            {
                                // bool.Parse accepts "true" or "false" in any case and throws
                                // FormatException on anything else.
                                doc.ShowPageNumbers = bool.Parse(reader["showpagenumbers"]);
                            }
                            if (reader["showtitle"] != null)
                            {
                                doc.ShowTitle = bool.Parse(reader["showtitle"]);
                            }
                            doc.PopulateFromXml(reader);
                            docs.Add(doc.Name + "_" + doc.Language, doc);
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (reader.Name.Equals("documents"))
                        {
                            return;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// The indexer throws KeyNotFoundException when no English document has this name.
        /// </summary>
        public InAppDoc GetDocument(String name)
        {
            return docs[name + "_EN"];
        }

        public InAppDoc GetDocument(String name, String language)
        {
            return docs[name + "_" + language];
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (InAppDoc doc in docs.Values)
            {
                sb.Append(doc.ToString());
                sb.Append("\n\n");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Skipping whitespace nodes means a paragraph's first child is its text rather than
        /// indentation, which the Text check in InAppDocElement.FromXml relies on. CloseInput makes
        /// closing the reader also close the resource stream. Only documents elements are handed
        /// on; everything else is read past.
        /// </summary>
        public static InAppDocCollection FromXml(String filename)
        {
            InAppDocCollection c = new InAppDocCollection();
            XmlReaderSettings s = new XmlReaderSettings();
            s.IgnoreComments = true;
            s.IgnoreProcessingInstructions = true;
            s.IgnoreWhitespace = true;
            s.CloseInput = true;
            XmlReader reader = XmlReader.Create(MEAT.Platform.ResourceAsStream(filename), s);
            while (reader.Read())
            {
                XmlNodeType type = reader.NodeType;
                switch (type)
                {
                    case XmlNodeType.Element:
                        if (reader.Name.Equals("documents"))
                        {
                            c.PopulateFromXml(reader);
                        }
                        break;
                }
            }
            reader.Close();
            return c;
        }

    }
}
