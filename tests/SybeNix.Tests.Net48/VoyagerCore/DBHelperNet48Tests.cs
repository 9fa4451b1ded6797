using System;
using System.Data;
using Ralvenor.VoyagerLibrary.Core.Data;
using Xunit;

namespace SybeNix.Tests.Net48.VoyagerCore
{
    public class DBHelperNet48Tests
    {
        [Fact]
        public void Fields_round_trip_through_a_DataRow_under_Mono()
        {
            var table = new DataTable();
            table.Columns.Add("Created", typeof(DateTime));
            table.Columns.Add("Count", typeof(int));
            var r = table.NewRow();

            r["Created"] = DBHelper.WriteField(DateTime.MinValue, NullBehaviour.ConvertDateTimeMinValueToDBNull);
            r["Count"] = DBHelper.WriteField("17");

            Assert.True(r.IsNull("Created"));
            Assert.Equal(DateTime.MinValue, DBHelper.ReadFieldDateTime(r["Created"]));
            Assert.Equal(17, DBHelper.ReadFieldInteger(r["Count"]));
        }
    }
}
