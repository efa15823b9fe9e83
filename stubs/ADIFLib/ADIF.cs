// Stands in for ADIFLib, the ADIF reader that ValmeZo's import uses; no registry serves the original.
// Only the members that ValmeZo calls: new ADIF(path), TheQSOs, ADIFQSO.ToString().
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ADIFLib
{
    /// <summary>
    /// Reads an ADIF (.adi) file: optional header text up to &lt;EOH&gt;, then records of
    /// &lt;FIELD:length&gt;value or &lt;FIELD:length:type&gt;value, each ended by &lt;EOR&gt;.
    /// </summary>
    public class ADIF
    {
        public List<ADIFQSO> TheQSOs { get; } = new List<ADIFQSO>();

        public ADIF(string path)
        {
            string text = File.ReadAllText(path);
            int headerEnd = text.IndexOf("<EOH>", StringComparison.OrdinalIgnoreCase);
            int position = headerEnd < 0 ? 0 : headerEnd + "<EOH>".Length;
            ADIFQSO qso = new ADIFQSO();
            while ((position = text.IndexOf('<', position)) >= 0)
            {
                int tagEnd = text.IndexOf('>', position);
                if (tagEnd < 0)
                {
                    break;
                }
                string[] tag = text.Substring(position + 1, tagEnd - position - 1).Split(':');
                string name = tag[0].Trim().ToUpperInvariant();
                position = tagEnd + 1;
                if (name == "EOR")
                {
                    TheQSOs.Add(qso);
                    qso = new ADIFQSO();
                }
                else if (tag.Length > 1 && int.TryParse(tag[1], out int length) && length >= 0)
                {
                    length = Math.Min(length, text.Length - position);
                    qso.Fields.Add(new KeyValuePair<string, string>(name, text.Substring(position, length)));
                    position += length;
                }
            }
        }
    }

    /// <summary>
    /// One ADIF record: its fields in file order, names in upper case.
    /// </summary>
    public class ADIFQSO
    {
        internal List<KeyValuePair<string, string>> Fields { get; } = new List<KeyValuePair<string, string>>();

        public override string ToString()
        {
            return string.Concat(Fields.Select(field => "<" + field.Key + ":" + field.Value.Length + ">" + field.Value)) + "<EOR>";
        }
    }
}
