// Stand-in for the CCypher COM component: the logon type that CCypher.Digest.Logon takes.
namespace CCypher
{
    public enum enumLOGONTYPE
    {
        LOGONTYPE_INTERACTIVE = 1
    }
}
