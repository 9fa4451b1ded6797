/*
 * Parameterless callback signature that produces an HtmlFileGeneratorResult.
 */
namespace SybeNix.Main.Print
{
    public delegate HtmlFileGeneratorResult HtmlFileGenerator();
}
