/*
 * Implements turn-based multiplayer on top of a TurnBasedManager, which issues the native
 * requests, and a NativeClient, which supplies the current user id. Small nested helper classes
 * carry the state each asynchronous step needs. MatchCallbackBridge turns a native match into a
 * TurnBasedMatch before handing it to the caller. WaitForUserIdEnumerator holds back a callback
 * until a user id is available. TakeTurnBridge submits turn data and reduces the response to a
 * success flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;
using GooglePlayGames.Native.PInvoke;
using GooglePlayGames.OurUtils;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.Native.Cwrapper;
using Types = GooglePlayGames.Native.Cwrapper.Types;


namespace GooglePlayGames.Native
{
    public partial class NativeTurnBasedMultiplayerClient : ITurnBasedMultiplayerClient
    {
        /// <summary>
        /// Set once in the constructor; TakeTurnBridge sends its TakeTurn requests through it.
        /// </summary>
        private readonly TurnBasedManager mTurnBasedManager;
        /// <summary>
        /// Its GetUserId result is used both when converting matches and when deciding whether
        /// WaitForUserIdEnumerator can stop waiting.
        /// </summary>
        private readonly NativeClient mNativeClient;

        internal NativeTurnBasedMultiplayerClient(NativeClient nativeClient, TurnBasedManager manager)
        {
            mTurnBasedManager = manager;
            mNativeClient = nativeClient;
        }

        private sealed partial class MatchCallbackInvoker
        {
            internal Action<TurnBasedMatch, bool> callback;

            internal void InvokeCallback(TurnBasedMatch match, bool shouldAutolaunch)
            {
                callback.Invoke(match, shouldAutolaunch);
            }
        }

        private sealed class MatchCallbackBridge
        {
            internal Action<TurnBasedMatch, bool> callback;
            internal NativeTurnBasedMatch match;
            internal bool shouldAutolaunch;
            internal NativeTurnBasedMultiplayerClient client;

            /// <summary>
            /// The native match is converted for the current user before the callback runs, and
            /// ForgetMe is called only after the callback returns.
            /// </summary>
            internal void InvokeAndForget()
            {
                callback.Invoke(match.AsTurnBasedMatch(client.mNativeClient.GetUserId()), shouldAutolaunch);
                match.ForgetMe();
            }
        }

        private sealed class WaitForUserIdEnumerator : IEnumerator, IDisposable, IEnumerator<object>
        {
            internal Action callback;
            internal NativeTurnBasedMultiplayerClient client;
            internal object current;
            internal bool disposing;
            /// <summary>
            /// 0 before the first MoveNext, 1 while waiting for a user id, and -1 once finished or
            /// disposed.
            /// </summary>
            internal int state;

            public bool MoveNext()
            {
                int currentState = state;
                state = -1;
                // Example: in state 0 with an empty id, this returns true with a null Current and
                // moves to state 1. A later call that finds an id runs the callback once and
                // returns false. After that, state -1 makes every call return false.
                if ((currentState == 0 || currentState == 1) && string.IsNullOrEmpty(client.mNativeClient.GetUserId()))
                {
                    current = null;
                    if (!disposing)
                    {
                        state = 1;
                    }
                    return true;
                }
                if (currentState == 0 || currentState == 1)
                {
                    callback.Invoke();
                    state = -1;
                }
                return false;
            }

            public void Reset()
            {
                // The enumerator is one-shot and cannot be restarted.
                throw new NotSupportedException();
            }

            public void Dispose()
            {
                // A MoveNext after disposal returns false without running the callback.
                disposing = true;
                state = -1;
            }

            object IEnumerator.Current
            {
                get
                {
                    return current;
                }
            }

            object IEnumerator<object>.Current
            {
                get
                {
                    return current;
                }
            }
        }

        private sealed partial class TakeTurnBridge
        {
            internal byte[] data;
            internal Action<bool> callback;
            internal NativeTurnBasedMultiplayerClient client;

            /// <summary>
            /// Sends the stored data for foundMatch with nextParticipant; the outcome arrives in
            /// OnTakeTurnResponse.
            /// </summary>
            internal void TakeTurnWithParticipant(MultiplayerParticipant nextParticipant, NativeTurnBasedMatch foundMatch)
            {
                client.mTurnBasedManager.TakeTurn(foundMatch, data, nextParticipant,
                    new Action<TurnBasedManager.TurnBasedMatchResponse>(OnTakeTurnResponse));
            }

            internal void OnTakeTurnResponse(TurnBasedManager.TurnBasedMatchResponse response)
            {
                if (response.RequestSucceeded())
                {
                    callback.Invoke(true);
                }
                else
                {
                    // A failed request logs its status before the callback gets false.
                    GooglePlayGames.OurUtils.Logger.d(" " + response.ResponseStatus());
                    callback.Invoke(false);
                }
            }
        }
    }
}
