/*
 * Puts three QSOs in the shared static collection and selects two of them by id. Then checks that
 * the XML file holds exactly those call signs.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ValmeZo.Export;
using Xunit;

namespace ValmeZo.Tests
{
    public class DataExportTests
    {
        [Fact]
        public void XmlExportHoldsTheSelectedQSOsAndNoOthers()
        {
            QSO.QSOCol.Clear();
            foreach (var call in new[] { "DL1AAA", "DL2BBB", "DL3CCC" })
            {
                // Ids become 1, 2 and 3 from the count plus one, so selecting "1" and "3" means
                // DL1AAA and DL3CCC.
                long id = QSO.QSOCol.Count + 1;
                QSO.QSOCol.Add(id, new QSO { DbId = id, Call = call });
            }
            // These lists are static and may hold data from earlier runs.
            DataExport.exportList.Clear();
            DataExport.SelectedForExport.Clear();
            DataExport.SelectedForExport.AddRange(new[] { "1", "3" });
            string exportFile = Path.GetTempFileName();

            DataExport.GenerateXmlList();
            DataExport.WriteXmlFile(exportFile);

            var calls = XDocument.Load(exportFile).Descendants("Call").Select(call => call.Value);
            Assert.Equal(new[] { "DL1AAA", "DL3CCC" }, calls);
            File.Delete(exportFile);
        }
    }
}
