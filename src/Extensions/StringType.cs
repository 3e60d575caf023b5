/*
 * Names four string kinds as an enum whose members take the default values 0 through 3.
 */
namespace garsaLio.Extensions
{
    public enum StringType
    {
        Fixed,
        Dynamic8,
        Dynamic16,
        NullTerminated
    }
}
