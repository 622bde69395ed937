/*
 * CsvHelper mapping that fills a Destination by column position: column 0 goes to Id and column 1
 * to Name.
 */
using System;
using System.Linq;
using SigsamConsole.Core.Property;
using CsvHelper.Configuration;

namespace SigsamConsole.Core.CsvClassMap
{
    class DestinationMap : ClassMap<Destination>
    {
        public DestinationMap()
        {
            Map(m => m.Id).Index(0);
            Map(m => m.Name).Index(1);
        }
    }
}
