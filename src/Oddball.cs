/// <summary>
/// Holds one oddball's ID, owned count and optional data; it is unlocked once one is owned and
/// valid once data is set.
/// </summary>
public class Oddball
{
    public Oddball(int id)
    {
        OddballID = id;
    }

    public int OddballID { get; set; }
    public OddballData Data { get; set; }

    public int NumOwned { get; set; }

    public bool IsUnlocked { get { return NumOwned > 0; } }

    public string Key { get { return "Oddball" + OddballID; } }

    public bool IsValid   {   get { return !(Data == null);   } }

}
