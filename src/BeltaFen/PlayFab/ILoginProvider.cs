using System;
using PlayFab;
using PlayFab.ClientModels;

namespace BeltaFen.PlayFab
{
    /// <summary>
    /// A way to log in to the backend (Provider.Anonymous).
    /// </summary>
    public interface ILoginProvider
    {
        ILoginProvider Init(Action<LoginResult> _complete, Action<PlayFabError> _error);

        ILoginProvider Login();
    }
}
