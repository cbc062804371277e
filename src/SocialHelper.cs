/*
 * Signs the local user in to Google Play Games and returns a per-account code kept in a saved
 * game, creating and storing a new random code when that save is empty. Init configures saved
 * games and activates the platform once per process. Authentication holds its pending callback in
 * a static field until the platform answers or CancelAuthenticate is called.
 */
using UnityEngine;								
using UnityEngine.SocialPlatforms.GameCenter;
using GooglePlayGames.BasicApi.SavedGame;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using System;

public static class SocialHelper
{
	private static Action<bool> onAuthenticate;
	
	private static bool activated = false;

	public static string GetSocialGameType ()
	{
		var label = string.Empty;
		label = "GooglePlay";
		return label;
	}
	
	public static void Init ()
	{
		if (activated) {
			return;
		}
		// Set before initialising so repeated Init calls do nothing.
		activated = true;
		
		InitForMobile ();
	}
	
	private static void InitForEditor ()
	{
	}
	
	private static void InitForMobile ()
	{
		var config = new PlayGamesClientConfiguration.Builder()
			// enables saving game progress.
			.EnableSavedGames()
			.Build();
		PlayGamesPlatform.InitializeInstance(config);
		GooglePlayGames.OurUtils.Logger.WarningLogEnabled = false;
		
		// Activate the Google Play Games platform
		PlayGamesPlatform.Activate();
	}
	
	public static void Authenticate (Action<string> successCallback, Action errorCallback)
	{
		AuthenticateForMobile (successCallback, errorCallback);
	}

	public static void AuthenticateForMobile (Action<string> successCallback, Action errorCallback)
	{
		if (Social.localUser.authenticated) {
			GetSocialCode (successCallback, errorCallback);
			return;
		}
		// Only one pending request is kept; a second call before the first completes replaces this
		// callback.
		onAuthenticate = (bool succeeded) => {
			if (succeeded) {
				GetSocialCode (successCallback, errorCallback);
			} else {
				errorCallback ();
			}		
		};
		Social.localUser.Authenticate (OnAuthenticate);
	}

	private static void OnAuthenticate (bool succeeded)
	{
		// The callback is cleared before it runs, so whichever of the platform answer or
		// CancelAuthenticate arrives first settles the request and the later one finds nothing.
		var callback = onAuthenticate;
		onAuthenticate = null;
		if (callback != null) {
			callback (succeeded);
		}
	}

	public static void CancelAuthenticate ()
	{
		OnAuthenticate (false);
	}

	private static void GetSocialCode (Action<string> successCallback, Action errorCallback)
	{
		if (!Social.localUser.authenticated) {
			return;
		}

		FetchSocialCodeFromGPGS (
			code => {
				successCallback (code);
			}, 
			() => {
				if (errorCallback != null) {
					errorCallback ();
				}
			});
	}

	private static void FetchSocialCodeFromGPGS (Action<string> successCallback, Action errorCallback)
	{
		var client = PlayGamesPlatform.Instance.SavedGame;
		// Conflicting copies of the save are resolved by keeping the one with the longest
		// playtime, so one stored code wins.
		client.OpenWithAutomaticConflictResolution ("VariantNights_SavedData", 
			DataSource.ReadCacheOrNetwork, 
			ConflictResolutionStrategy.UseLongestPlaytime, 
			(SavedGameRequestStatus requestStatus, ISavedGameMetadata savedGameMetadata) => {
				if (requestStatus != SavedGameRequestStatus.Success) {
					if (errorCallback != null) {
						errorCallback ();
					}
					return;
				}

				client.ReadBinaryData (
					savedGameMetadata, 
					(SavedGameRequestStatus status, byte[] bytes) => {
						if (status != SavedGameRequestStatus.Success) {
							if (errorCallback != null) {
								errorCallback ();
							}
							return;
						}

						// An empty save means no code exists yet; a new one is generated and
						// committed before success is reported.
						if (bytes == null || bytes.Length == 0) {
							SaveNewCodeForGPGS(
								savedGameMetadata, 
							    newCode => {
									successCallback(newCode);
								}, 
							    () => {
									if (errorCallback != null) {
										errorCallback ();
									}
								});
							return;
						}
						// Stored bytes are UTF-8 text, matching how SaveNewCodeForGPGS writes
						// them.
						string newCertificationCode = System.Text.Encoding.UTF8.GetString(bytes);
						successCallback (newCertificationCode);
					});
			});
	}

	private static void SaveNewCodeForGPGS (ISavedGameMetadata metadata, Action<string> successCallback, Action errorCallback)
	{
		// Format N gives 32 hex digits without hyphens, used as the new code.
		string certificationCode = Guid.NewGuid ().ToString ("N");
		byte[] savedData = System.Text.Encoding.UTF8.GetBytes (certificationCode);
		
		SavedGameMetadataUpdate updatedMetadata = new SavedGameMetadataUpdate.Builder ().Build ();
		
		GooglePlayGames.PlayGamesPlatform.Instance.SavedGame.CommitUpdate (
			metadata, 
			updatedMetadata, 
			savedData, 
			(SavedGameRequestStatus requestStatus, ISavedGameMetadata savedMetadata) => {
				if (requestStatus != SavedGameRequestStatus.Success) {
					if (errorCallback != null) {
						errorCallback ();
					}
					return;
				}
				// The code is reported only after the commit succeeds, so a caller never gets a
				// code that was not saved.
				successCallback (certificationCode);
			});
	}
}
