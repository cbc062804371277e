/*
 * Defines an error hierarchy: Error carries an optional debug message, ProcessedError marks an
 * error the app has already handled, FatalError marks one it has not, and Warning adds a message
 * and title for the user. CreateError picks between the first two.
 */
namespace Stylish {
	/// <summary>
	/// アプリで適切にハンドルされたエラー
	/// 流れを止める
	/// </summary>
	public class ProcessedError : Error {
		public ProcessedError() : base() { }
		public static Error CreateError(bool isAppHandleError, string debugMessage) {
			// Passing true returns a ProcessedError and drops the debug message; passing false
			// keeps it in a FatalError.
			return isAppHandleError ? (Error) new ProcessedError () : new FatalError (debugMessage);
		}
	};
	/// <summary>
	/// アプリで厳密にハンドルされていないエラー
	/// </summary>
	public class FatalError : Error {
		public FatalError (string debugMessage) : base (debugMessage) { }
	}

	/// <summary>
	/// デバッグメッセージとユーザー向けメッセージを出す
	/// </summary>
	public class Warning : Error {
		/// <summary>
		/// The message is meant for the user, while debugMessage goes to the base Error.
		/// </summary>
		public Warning(string message, string debugMessage = null, string title = null) : base(debugMessage) {
			this.Message = message;
			this.Title = title;
		}
		public string Message  { get; private set; }
		public string Title { get; private set; }
	}

	public class Error {
		public Error(string debugMessage = null) {
			this.DebugMessage = debugMessage;
		}
		public string DebugMessage { get; private set; }
	}
}
