/*
 * Something that can be removed through Delete; nothing else is exposed.
 */
namespace SybeNix.Main.TemporaryFiles
{
    public interface ITemporaryFile
    {
        void Delete();
    }
}
