/*
 * Holds a display name paired with a connection string, both set at construction and exposed
 * read-only.
 */
namespace SybeNix.ReportDesigner.UI.DataSetEditing
{
  public sealed class Connection
  {
    private string _name;
    private string _connectionString;

    public Connection(string name, string connectionString)
    {
      _name = name;
      _connectionString = connectionString;
    }

    public string ConnectionString
    {
      get
      {
        return _connectionString;
      }
    }

    public string Name
    {
      get
      {
        return _name;
      }
    }
  }
}
