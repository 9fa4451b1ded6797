using System.Runtime.CompilerServices;
using ExtendedControlsLibrary.Skinning.CustomComboBoxEdit;

namespace SybeNix.Main.Helper.Base;

/// <summary>When an editor of the program's forms may set itself up.</summary>
public enum AllowInitializationBehaviour
{
    /// <summary>Always, as the designer code creates it.</summary>
    AlwaysOnInitializeComponent
}

/// <summary>The initialization behaviour that a form's designer code gives its combo boxes.</summary>
public static class AllowInitializationExtensions
{
    private static readonly ConditionalWeakTable<MyComboBoxEdit, StrongBox<AllowInitializationBehaviour>> Behaviours = new();

    extension(MyComboBoxEdit comboBox)
    {
        public AllowInitializationBehaviour AllowInitialize
        {
            get => Behaviours.TryGetValue(comboBox, out var box) ? box.Value : AllowInitializationBehaviour.AlwaysOnInitializeComponent;
            set => Behaviours.GetValue(comboBox, _ => new StrongBox<AllowInitializationBehaviour>()).Value = value;
        }
    }
}
