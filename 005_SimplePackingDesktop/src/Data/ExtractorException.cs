/*
 * Event payloads and the exception used around extraction. ProgressEventArgs carries a status text
 * and a percentage. DoneEventArgs carries a success flag with an optional exception and text.
 * ExtractException stores its message in both Message and FriendlyMessage.
 */
using System;

namespace SimplePackingDesktop.Data {
	public class ProgressEventArgs : EventArgs {
		public readonly int Progress;
		public readonly string Message;
		public ProgressEventArgs(string message,int progress) {
			this.Message = message;
			this.Progress = progress;
		}
	}
	public class DoneEventArgs : EventArgs {
		public readonly bool IsOk;
		public readonly Exception Exception;
		public readonly string Message;
		public DoneEventArgs(bool isOK,Exception exp,string message) {
			this.IsOk = isOK;
			this.Exception = exp;
			this.Message = message;
		}
	}
	public class ExtractException : Exception {
		public readonly string FriendlyMessage;
		public ExtractException(string friendlyMessage) : base(friendlyMessage) { 
			this.FriendlyMessage = friendlyMessage;
		}
	}
}
