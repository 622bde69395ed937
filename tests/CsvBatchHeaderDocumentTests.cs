/*
 * Checks that the form code on the CSV's data rows decides which procedure CsvBatchHeaderDocument
 * picks, and which count element in the saved slip carries the record total. Each case writes a
 * Shift_JIS CSV into its own temp folder. It then builds and saves the document inside a separate
 * AppDomain. Paths go into that domain, and the two ids come back out, through the domain's data
 * slots. The domain is unloaded before the slip file is loaded and checked.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using SigsamConsole.Core;
using Xunit;

namespace SigsamConsole.Tests
{
    public class CsvBatchHeaderDocumentTests
    {
        /// <summary>
        /// Each row pairs a form code with the procedure id it must select and the element that
        /// must hold that form's record count.
        /// </summary>
        [Theory]
        [InlineData("22007041", "4950000005583000", "届書総件数x資格取得届")]
        [InlineData("22017041", "4950000005589000", "届書総件数x資格喪失届")]
        [InlineData("22217041", "4950000005562000", "届書総件数x月額変更届")]
        [InlineData("22257041", "4950000005558000", "届書総件数x算定基礎届")]
        [InlineData("22657041", "4950000005659000", "届書総件数x賞与支払届")]
        [InlineData("22187041", "4950000005724000", "届書総件数x住所変更届")]
        public void FormCodePicksItsProcedureAndCountField(string form_code, string procedure_id, string count_field)
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            string csv = Path.Combine(dir, "todoke.csv");
            // All three data rows carry the same form code, so the per-form count and the grand
            // total are both expected to be 3.
            File.WriteAllBytes(csv, Encoding.GetEncoding("shift_jis").GetBytes(
                "22223,1234567,001,20261201\r\n[kanri]\r\n社労士\r\n01,ｲﾛﾊ,12345,100,0001,住所,事業所,事業主,03-1234-5678\r\n" +
                "[data]\r\n" + form_code + ",1\r\n" + form_code + ",2\r\n" + form_code + ",3\r\n"));

            // The program reads its data at AppDomain BaseDirectory + "Data/..."; under Mono, xunit's
            // domain has no trailing separator there, so the document is built in a domain set up as
            // the exe's own.
            var domain = AppDomain.CreateDomain("program", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/') + "/" });
            // DoCallBack passes no arguments, so the CSV path and output folder travel as domain
            // data and Build reads them back inside the new domain.
            domain.SetData("csv", csv);
            domain.SetData("dir", dir);
            domain.DoCallBack(Build);
            string id = (string)domain.GetData("id");
            string form_id = (string)domain.GetData("form_id");
            // Both ids are copied out before unloading, since the domain's data is discarded with
            // it.
            AppDomain.Unload(domain);

            Assert.Equal(procedure_id, id);
            // The slip file is named by the form id plus "_01.xml", so the form id found here also
            // locates the file loaded below.
            Assert.StartsWith(procedure_id, form_id);
            var slip = new XmlDocument();
            slip.Load(Path.Combine(dir, form_id + "_01.xml"));
            Assert.Equal(form_id, slip.SelectSingleNode("//様式ID").InnerText);
            Assert.Equal("3", slip.SelectSingleNode("//" + count_field).InnerText);
            Assert.Equal("3", slip.SelectSingleNode("//届書総件数x届書合計").InnerText);
        }

        /// <summary>
        /// Runs in the created domain, whose base directory ends in a separator, and writes the
        /// procedure's ids back to that domain for the caller.
        /// </summary>
        static void Build()
        {
            var domain = AppDomain.CurrentDomain;
            var document = new CsvBatchHeaderDocument((string)domain.GetData("csv"));
            document.Save((string)domain.GetData("dir"));
            domain.SetData("id", document.procedure.Id);
            domain.SetData("form_id", document.procedure.ApplicationFormId);
        }
    }
}
