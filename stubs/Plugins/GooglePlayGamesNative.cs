// Stands in for the native side of Google Play Games (GooglePlayGames.Native.Cwrapper / .PInvoke, NativeClient, the
// turn-based multiplayer types, OurUtils): native handles are numbers that index objects kept here in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using GooglePlayGames.BasicApi.Multiplayer;
using GooglePlayGames.Native.PInvoke;
using Types = GooglePlayGames.Native.Cwrapper.Types;

namespace GooglePlayGames.OurUtils
{
	public static class Logger
	{
		public static void d(string msg)
		{
			// This stub writes every message, whereas the plugin's logger writes debug messages
			// only when debug logging is enabled.
			UnityEngine.Debug.Log("[Play Games Plugin] " + DateTime.Now.ToString("MM/dd/yy H:mm:ss") + " DEBUG: " + msg);
		}
	}

	public static class Misc
	{
		public static T CheckNotNull<T>(T value)
		{
			if (value == null) throw new ArgumentNullException(typeof(T).Name);
			return value;
		}
	}
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
	public interface ITurnBasedMultiplayerClient { }

	public class TurnBasedMatch
	{
		public byte[] Data { get; }
		public uint Version { get; }

		public TurnBasedMatch(byte[] data, uint version)
		{
			Data = data; Version = version;
		}
	}
}

namespace GooglePlayGames.Native.Cwrapper
{
	public static class Types
	{
		public enum MultiplayerStatus { VALID = 1, ERROR_INVALID_MATCH = -9 }
	}

	// Configuration handles: each keeps the client id set on it until it is disposed.
	public static class IosPlatformConfiguration
	{
		static long lastHandle;
		static readonly Dictionary<IntPtr, string> clientIds = new Dictionary<IntPtr, string>();

		public static IntPtr IosPlatformConfiguration_Construct()
		{
			IntPtr handle = new IntPtr(++lastHandle);
			clientIds[handle] = null;
			return handle;
		}

		public static void IosPlatformConfiguration_SetClientID(HandleRef self, string client_id)
		{
			if (!clientIds.ContainsKey(self.Handle)) throw new ObjectDisposedException("IosPlatformConfiguration");
			clientIds[self.Handle] = client_id;
		}

		public static string IosPlatformConfiguration_ClientID(HandleRef self) => clientIds[self.Handle];

		public static void IosPlatformConfiguration_Dispose(HandleRef self)
		{
			clientIds.Remove(self.Handle);
		}
	}
}

namespace GooglePlayGames.Native.PInvoke
{
	public abstract class BaseReferenceHolder : IDisposable
	{
		static long lastHandle;
		HandleRef selfPointer;

		protected BaseReferenceHolder(IntPtr pointer)
		{
			selfPointer = new HandleRef(this, pointer);
		}

		// For objects that live only in this stand-in: a fresh handle.
		protected BaseReferenceHolder() : this(new IntPtr(++lastHandle)) { }

		public bool IsDisposed() => selfPointer.Handle == IntPtr.Zero;

		public HandleRef SelfPtr()
		{
			if (IsDisposed()) throw new InvalidOperationException("Attempted to use object after it was cleaned up");
			return selfPointer;
		}

		protected abstract void CallDispose(HandleRef selfPointer);

		public void Dispose()
		{
			if (IsDisposed()) return;
			CallDispose(selfPointer);
			selfPointer = new HandleRef(this, IntPtr.Zero);
		}

		public void ForgetMe() => Dispose();
	}

	public abstract class PlatformConfiguration : BaseReferenceHolder
	{
		protected PlatformConfiguration(IntPtr selfPointer) : base(selfPointer) { }
	}

	public class MultiplayerParticipant : BaseReferenceHolder
	{
		public string Id { get; }
		public string PlayerId { get; }

		public MultiplayerParticipant(string id, string playerId)
		{
			Id = id; PlayerId = playerId;
		}

		protected override void CallDispose(HandleRef selfPointer) { }
	}

	public class NativeTurnBasedMatch : BaseReferenceHolder
	{
		public string Id { get; }
		public List<MultiplayerParticipant> Participants { get; }
		public byte[] Data { get; internal set; }
		public MultiplayerParticipant PendingParticipant { get; internal set; }
		public uint Version { get; internal set; } = 1;

		public NativeTurnBasedMatch(string id, params MultiplayerParticipant[] participants)
		{
			Id = id; Participants = participants.ToList(); PendingParticipant = participants.FirstOrDefault();
		}

		public TurnBasedMatch AsTurnBasedMatch(string selfPlayerId)
		{
			SelfPtr();
			return new TurnBasedMatch(Data, Version);
		}

		protected override void CallDispose(HandleRef selfPointer) { }
	}

	public class TurnBasedManager
	{
		public class TurnBasedMatchResponse : BaseReferenceHolder
		{
			readonly Types.MultiplayerStatus status;
			readonly NativeTurnBasedMatch match;

			public TurnBasedMatchResponse(Types.MultiplayerStatus status, NativeTurnBasedMatch match)
			{
				this.status = status; this.match = match;
			}

			public Types.MultiplayerStatus ResponseStatus() => status;

			public bool RequestSucceeded() => status > 0;

			public NativeTurnBasedMatch Match() => RequestSucceeded() ? match : null;

			protected override void CallDispose(HandleRef selfPointer) { }
		}

		// Stores the data in the match, hands the turn to the next participant and answers at once.
		public void TakeTurn(NativeTurnBasedMatch match, byte[] data, MultiplayerParticipant nextParticipant, Action<TurnBasedMatchResponse> callback)
		{
			Types.MultiplayerStatus status = match == null || match.IsDisposed() || nextParticipant != null && !match.Participants.Contains(nextParticipant)
				? Types.MultiplayerStatus.ERROR_INVALID_MATCH : Types.MultiplayerStatus.VALID;
			if (status == Types.MultiplayerStatus.VALID)
			{
				match.Data = data;
				match.PendingParticipant = nextParticipant;
				match.Version++;
			}
			callback(new TurnBasedMatchResponse(status, status == Types.MultiplayerStatus.VALID ? match : null));
		}
	}
}

namespace GooglePlayGames.Native
{
	// The signed-in player as the native client sees it: no id until sign-in.
	public class NativeClient
	{
		public string GetUserId() => PlayGamesPlatform.Instance.localUser.authenticated ? PlayGamesPlatform.LocalPlayerId : null;
	}
}
