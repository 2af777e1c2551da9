using System.Collections;

/// <summary>
/// The dog house popup that offers the dog companion for sale.
/// </summary>
public class DogCompanionPopup : SingletonInstance<DogCompanionPopup>
{
    private const string c_stepMessage = "Step 13 of 19: boost store, casino wheel, piggy bank and dog companion";

    /// <summary>
    /// Opens the popup and ends when it closes.
    /// </summary>
    public IEnumerator OpenModalPopup()
    {
        throw new System.NotImplementedException(c_stepMessage);
    }

    public void Close()
    {
        throw new System.NotImplementedException(c_stepMessage);
    }
}
