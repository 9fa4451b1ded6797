/*
 * Pairs a shown Form with the list of inputs attached to it.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace SybeNix.Main.Helper.Base
{
    public interface INonModalShowResult
    {
        List<INonModalShowInput> Inputs { get; }

        Form Form { get; }
    }
}
