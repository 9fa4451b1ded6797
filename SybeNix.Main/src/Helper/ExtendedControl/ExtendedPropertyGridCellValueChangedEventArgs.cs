namespace SybeNix.Main.Helper.ExtendedControl;

/// <summary>The property (field) whose value the user is changing in the property grid, and its new value.</summary>
public class ExtendedPropertyGridCellValueChangedEventArgs : EventArgs
{
    public ExtendedPropertyGridCellValueChangedEventArgs(string fieldName, object fieldValue)
    {
        FieldName = fieldName;
        FieldValue = fieldValue;
    }

    public string FieldName { get; }

    public object FieldValue { get; }
}
