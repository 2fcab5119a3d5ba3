/*
 * Numbered applications; the number is given with /App and sent in server requests.
 */
namespace XDUpdaterClient
{
    public enum AppDescriptor
    {
        PelnoRel = 1,
        XDClassic = 2,
        XDGC = 3
    }
}
