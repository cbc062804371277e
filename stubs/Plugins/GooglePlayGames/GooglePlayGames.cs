// Google Play Games stand-in (not Google's plug-in; no sign-in service is reached): sign-in never succeeds, so saved games answer AuthenticationError.
using System;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;

namespace GooglePlayGames
{
	/// <summary>The social platform; activated, it is what Social.localUser signs in with (and nobody ever is).</summary>
	public class PlayGamesPlatform : UnityEngine.SocialPlatforms.Impl.LocalPlatform
	{
		static PlayGamesPlatform instance;
		public static PlayGamesPlatform Instance { get { return instance ?? (instance = new PlayGamesPlatform()); } }
		/// <summary>
		/// The configuration is not kept here, so EnableSavedGames on it changes nothing. The real
		/// plug-in builds its client from the configuration it is given.
		/// </summary>
		public static void InitializeInstance(PlayGamesClientConfiguration configuration) { instance = new PlayGamesPlatform(); }
		public static PlayGamesPlatform Activate() { UnityEngine.Social.Active = Instance; return Instance; }
		public ISavedGameClient SavedGame { get { return new SignedOutSavedGameClient(); } }

		class SignedOutSavedGameClient : ISavedGameClient
		{
			/// <summary>
			/// Each call of this client runs its callback at once, inside the call, with
			/// AuthenticationError and a null result. No file is opened, read or written, unlike
			/// the real client once a player is signed in.
			/// </summary>
			public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback) { callback(SavedGameRequestStatus.AuthenticationError, null); }
			public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback) { completedCallback(SavedGameRequestStatus.AuthenticationError, null); }
			public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback) { callback(SavedGameRequestStatus.AuthenticationError, null); }
		}
	}
}

namespace GooglePlayGames.OurUtils
{
	public static class Logger
	{
		public static bool WarningLogEnabled { get; set; }
	}
}

namespace GooglePlayGames.BasicApi
{
	public enum DataSource { ReadCacheOrNetwork, ReadNetworkOnly }

	public class PlayGamesClientConfiguration
	{
		public bool EnableSavedGames { get; private set; }
		public class Builder
		{
			bool savedGames;
			public Builder EnableSavedGames() { savedGames = true; return this; }
			public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration { EnableSavedGames = savedGames }; }
		}
	}
}

namespace GooglePlayGames.BasicApi.SavedGame
{
	public enum ConflictResolutionStrategy { UseLongestPlaytime, UseOriginal, UseUnmerged }
	public enum SavedGameRequestStatus { Success = 1, TimeoutError = -1, InternalError = -2, AuthenticationError = -3, BadInputError = -4 }
	public interface ISavedGameMetadata { }

	public class SavedGameMetadataUpdate
	{
		public class Builder
		{
			public SavedGameMetadataUpdate Build() { return new SavedGameMetadataUpdate(); }
		}
	}

	public interface ISavedGameClient
	{
		void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
		void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
		void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
	}
}
