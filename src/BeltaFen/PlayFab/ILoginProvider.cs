namespace BeltaFen.PlayFab
{
    /// <summary>
    /// A way to log in to the backend (Provider.Anonymous).
    /// </summary>
    public interface ILoginProvider
    {
        ILoginProvider Login();
    }
}
