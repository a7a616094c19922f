/*
 * Enumerates project identifiers, with None as the zero default.
 */
namespace MyAPP
{
    public enum ProjectID
    {
        None = 0,
        GI = 1,
        GJ = 2,
        GK = 3
    }
}
