/*
 * Lists the open modes Read, Write and None; no behaviour is attached to them here.
 */
namespace PBOOperations
{
    public enum PboOpenMode
    {
        Read,
        Write,
        None
    }
}
