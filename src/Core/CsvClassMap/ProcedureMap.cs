/*
 * Maps the columns of procedure.csv to Procedure properties by zero-based position, so the column
 * order in the file, not its header text, decides which value lands in which property. Program
 * registers this map before reading the procedure rows.
 */
using System;
using System.Linq;
using CsvHelper.Configuration;
using SigsamConsole.Core.Property;

namespace SigsamConsole.Core.CsvClassMap
{
    // proceudure.csv用
    sealed class ProcedureMap: ClassMap<Procedure>
    {
        /// <summary>
        /// If a column is inserted or moved in the file, every index after it here must shift to
        /// match.
        /// </summary>
        public ProcedureMap()
        {
            // CSVのカラムとマッピングしたいプロパティを特定する Index で指定する
            Map(m => m.Category).Index(0);
            Map(m => m.Id).Index(1);
            Map(m => m.Name).Index(2);
            Map(m => m.ApplicationDataFormat).Index(3);
            Map(m => m.AgencyId).Index(4);
            Map(m => m.ApplicationFormName).Index(5);
            Map(m => m.ApplicationID).Index(6);
            Map(m => m.ApplicationFormId).Index(7);
            Map(m => m.ApplicationFormVersion).Index(8);
            Map(m => m.AttachedDocumentName).Index(9);
            Map(m => m.AttachedDocumentId).Index(10);
            Map(m => m.FeeInfo).Index(11);
            Map(m => m.InquiryInfo).Index(12);
            Map(m => m.Destination).Index(13);
            Map(m => m.MaximumNumberOfMembers).Index(14);
            Map(m => m.DataSize).Index(15);
        }
    }
}
