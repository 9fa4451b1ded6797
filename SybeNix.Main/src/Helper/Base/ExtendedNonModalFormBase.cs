using System.Collections.Generic;
using System.ComponentModel;

namespace SybeNix.Main.Helper.Base;

/// <summary>
/// The base of the edit windows that stay open beside the main window. Callers register an input
/// before showing the form (or when they find it already open); each registered input hears the
/// form's closing and may cancel it, and all of them share one result naming the form.
/// </summary>
public class ExtendedNonModalFormBase : ExtendedFormBase, INonModalShowResult
{
    public List<INonModalShowInput> Inputs { get; } = new();

    Form INonModalShowResult.Form => this;

    public INonModalShowResult RegisterNonModalShowInput(INonModalShowInput input)
    {
        if (input != null && !Inputs.Contains(input))
        {
            Inputs.Add(input);
            input.Result = this;
        }
        return this;
    }

    protected override void OnFormClosing(FormClosingEventArgs e)
    {
        foreach (var input in Inputs.ToArray())
        {
            var args = new CancelEventArgs(e.Cancel);
            input.NotifyFormClosing(this, args);
            e.Cancel = args.Cancel;
        }
        base.OnFormClosing(e);
    }
}
