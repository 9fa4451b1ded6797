using System.Data;
using Ralvenor.VoyagerLibrary.Core.Data;
using Xunit;

namespace SybeNix.Tests.VoyagerCore;

public class DBHelperTests
{
    private enum State { Unstarted, Running, Finished }

    private static DataRow row()
    {
        var table = new DataTable();
        table.Columns.Add("Number", typeof(string));
        table.Columns.Add("Name", typeof(string));
        table.Columns.Add("State", typeof(string));
        table.Columns.Add("ParentID", typeof(int));
        return table.Rows.Add("42", DBNull.Value, "Running", DBNull.Value);
    }

    [Fact]
    public void ReadField_converts_the_field_and_gives_the_fallback_for_DBNull()
    {
        var r = row();

        DBHelper.ReadField(out int number, r["Number"]);
        DBHelper.ReadField(out string name, r["Name"], "none");
        DBHelper.ReadField(out State state, r["State"], EnumMode.Name, State.Unstarted);
        DBHelper.ReadField(out int parent, r["ParentID"]);

        Assert.Equal(42, number);
        Assert.Equal("none", name);
        Assert.Equal(State.Running, state);
        Assert.Equal(0, parent);
        Assert.Null(DBHelper.ReadFieldString(r["Name"]));
    }

    [Fact]
    public void WriteField_turns_empty_values_into_DBNull_only_when_asked()
    {
        var r = row();

        r["ParentID"] = DBHelper.WriteField(0, NullBehaviour.ConvertZeroToDBNull);
        r["Name"] = DBHelper.WriteField("", NullBehaviour.ConvertEmptyStringToDBNull);
        Assert.True(r.IsNull("ParentID"));
        Assert.True(r.IsNull("Name"));

        r["ParentID"] = DBHelper.WriteField(7, NullBehaviour.ConvertZeroToDBNull);
        r["Name"] = DBHelper.WriteField("");
        Assert.Equal(7, r["ParentID"]);
        Assert.Equal("", r["Name"]);
        Assert.Same(DBNull.Value, DBHelper.WriteField<string>(null));
    }

    [Fact]
    public void EscapeSql_doubles_single_quotes()
    {
        Assert.Equal("O''Brien", DBHelper.EscapeSql("O'Brien"));
    }
}
