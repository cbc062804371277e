// Engine stand-in (not the real engine): Social and UnityEngine.SocialPlatforms. No sign-in service is rebuilt:
// the local user is never authenticated and Authenticate calls back false.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static partial class Social
	{
		static ISocialPlatform active;
		/// <summary>The platform in use (a plug-in may set its own); by default a local one with nobody signed in.</summary>
		public static ISocialPlatform Active { get { return active ?? (active = new SocialPlatforms.Impl.LocalPlatform()); } set { active = value; } }
		public static ILocalUser localUser { get { return Active.localUser; } }
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
		public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
		public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
		public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
	}
}

namespace UnityEngine.SocialPlatforms
{
	public enum UserState { Online = 0, OnlineAndAway = 1, OnlineAndBusy = 2, Offline = 3, Playing = 4 }

	public partial interface IUserProfile
	{
		string userName { get; }
		string id { get; }
		bool isFriend { get; }
		UserState state { get; }
		Texture2D image { get; }
	}

	public partial interface ILocalUser : IUserProfile
	{
		void Authenticate(Action<bool> callback);
		void LoadFriends(Action<bool> callback);
		IUserProfile[] friends { get; }
		bool authenticated { get; }
		bool underage { get; }
	}

	public partial interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void Authenticate(ILocalUser user, Action<bool> callback);
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
		void ReportScore(long score, string board, Action<bool> callback);
		void ShowAchievementsUI();
		void ShowLeaderboardUI();
	}
}

namespace UnityEngine.SocialPlatforms.Impl
{
	/// <summary>A user who is not signed in: Authenticate calls back false at once.</summary>
	public partial class LocalUser : ILocalUser
	{
		public string userName { get { return "Lerpz"; } }
		public string id { get { return "0"; } }
		public bool isFriend { get { return false; } }
		public UserState state { get { return UserState.Offline; } }
		public Texture2D image { get { return null; } }
		public bool authenticated { get { return false; } }
		public bool underage { get { return false; } }
		public IUserProfile[] friends { get { return new IUserProfile[0]; } }
		public void Authenticate(Action<bool> callback) { if (callback != null) callback(false); }
		public void LoadFriends(Action<bool> callback) { if (callback != null) callback(false); }
	}

	public partial class LocalPlatform : ISocialPlatform
	{
		readonly LocalUser user = new LocalUser();
		public ILocalUser localUser { get { return user; } }
		public void Authenticate(ILocalUser u, Action<bool> callback) { (u ?? user).Authenticate(callback); }
		public void ReportProgress(string achievementID, double progress, Action<bool> callback) { if (callback != null) callback(false); }
		public void ReportScore(long score, string board, Action<bool> callback) { if (callback != null) callback(false); }
		public void ShowAchievementsUI() { }
		public void ShowLeaderboardUI() { }
	}
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
	/// <summary>Game Center: not available off the device; behaves as the local platform (nobody signed in).</summary>
	public partial class GameCenterPlatform : Impl.LocalPlatform
	{
		public static void ShowDefaultAchievementCompletionBanner(bool value) { }
		public static void ResetAllAchievements(Action<bool> callback) { if (callback != null) callback(false); }
	}
}
