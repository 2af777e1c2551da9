/*
 * Lists the three stores whose identifiers Purchasing keeps separately.
 */
namespace MelriLor.Store
{
    public enum StoreType
    {
        GooglePlay,
        iTunesConnect,
        Amazon
    }
}
