using System;
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;
using BeltaFen.PlayFab.Auth.Entity;
using BeltaFen.Tools;

namespace BeltaFen.PlayFab {
	/// <summary>
	/// Gestisci la modalità di accesso al tuo basckend di gioco
	/// </summary>
	public class AuthManager : MonoBehaviour {

		public static AuthManager Instance;

		/// <summary>
		/// Settings
		/// </summary>
		public Settings Settings = new Settings();

		/// <summary>
		/// Events
		/// </summary>
		public EventsManager Events = new EventsManager();

		/// <summary>
		/// Verifica se l'utente è correttamente loggato nel suo account
		/// </summary>
		[HideInInspector]
		public bool IsLogged = false;

		/// <summary>
		/// Status Exception
		/// Può capitare che ci sia un errore attraverso il processo di loggin,
		/// in quel caso puoi recuperare l'eccezione in questa proprietà
		/// </summary>
		public Exception LastException = null;

        /// <summary>
        /// The object survives scene loads, and only the first instance becomes Instance, which the
        /// Anonymous provider reads its settings from; the copy a later load of the scene brings is
        /// destroyed. Auto-login starts here, before Start has registered the USER_IS_LOGGED handler.
        /// </summary>
        private void Awake()
		{
			DontDestroyOnLoad(this.gameObject);

			if (Instance == null)
			{
				Instance = this;
			}
			else
			{
				Destroy(this.gameObject);
				return;
			}
			
			if (Settings.AutoLogin == true) {
				LogUser ();
			}

		}

        private void Start()
		{
            // Each successful login raises USER_IS_LOGGED and starts the leaderboard queue,
            // including logins started later through LogUser.
            Events.Add (AuthManagerEventsEnum.USER_IS_LOGGED, delegate (){
				LeaderboardManager.BackgroundQueue();
            });
        }

        /// <summary>
        /// Accedi all'utente corrente in base alla proprietà login_provider
		/// Utilizza questo metodo se vuoi validare l'accesso manualmente, sopratutto se
		/// non hai dato il permesso di auto login ma vuoi gestire questa operazioni lato codice
        /// </summary>
        public void LogUser()
		{
			// GetNextProvider returns null once every enabled provider has been used, and then no
			// case below matches.
			var _provider = Settings.LoginProvider.GetNextProvider();
			
			switch(_provider) {
				case "Anonymous":
					new Provider.Anonymous ()
						.Init (OnCompleted, OnError)
						.Login ();
					break;

				case "Facebook":
					break;

				case "FacebookInstantGamesId":
					break;

				case "GameCenter":
					break;

				case "GoogleAccount":
					break;

				case "Kongregate":
					break;

				case "NintendoSwitchDeviceId":
					break;

				case "Steam":
					break;

				case "Twitch":
					break;

				case "Xbox":
					break;
			}
		}

		/// <summary>
		/// Salva un provider di login
		/// </summary>
		public void Link(string _provider_name, Action _success, Action<object> _error)
		{
			
			switch(_provider_name){
				case "Facebook": 
					new Provider.Link.Facebook ()
						.Init(delegate(){
							_success();
						},delegate (object _evt){
							_error(_evt);
						})
						.Link();
                        break;

                case "Kongregate": 
					break;
			}

			
		}

		/// <summary>
		/// Rimuovi un provider di login
		/// </summary>
		public void Unlink(string _provider_name, Action _success, Action<object> _error)
		{
			
			switch (_provider_name)
			{
				case "Facebook":
					new Provider.Link.Facebook()
						.Init(delegate ()
						{
							_success();
						}, delegate (object _evt)
						{
							_error(_evt);
						})
						.Unlink();
					break;

				case "Kongregate":
					break;
			}
		}

		/// <summary>
		/// Esegui un sinlence link update
		/// </summary>
		public void UpdateSilenceLinkAccount()
		{
			// GetName returns null when no link is stored, so no case matches.
			switch (Settings.LinkAccont.GetName())
			{
				case "Facebook":
					// The callbacks are empty, so the result of the silent update has no effect on
					// the login flow.
					new Provider.Link.Facebook()
						.Init(delegate ()
						{
							
						}, delegate (object _evt)
						{

						})
						.SilenceUpdate();
					break;

				case "Kongregate":
					break;
			}
		}

		/// <summary>
		/// Complete
		/// </summary>
		protected void OnCompleted(LoginResult result) {
			
			this.IsLogged = true;
			
			// New accounts raise NEW_USER_IS_CREATED and existing accounts refresh their linked
			// account. USER_IS_LOGGED is raised last in both cases.
			if (result.NewlyCreated.Equals(true)) {
				Events.Trigger (AuthManagerEventsEnum.NEW_USER_IS_CREATED);
			}

			if (result.NewlyCreated.Equals(false)) {
				this.UpdateSilenceLinkAccount ();
			}
			
			Events.Trigger (AuthManagerEventsEnum.USER_IS_LOGGED);
		}

		/// <summary>
		/// onError
		/// </summary>
		protected void OnError(PlayFabError error) {
            // Only the message is kept, not the PlayFab error code. IsLogged keeps its previous
            // value.
            LastException = new Exception ( error.ErrorMessage ) ;
			Events.Trigger (AuthManagerEventsEnum.ERROR);
		}
	}
}
