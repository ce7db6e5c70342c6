/*
 * Nested helpers for web requests. The enumerator, stepped by a coroutine, yields a wait of
 * loadingPanelTime seconds. If the request is still unfinished after that, it shows the
 * waiting-for-server panel. The two callback holders route a success flag to their success or
 * failure action, and the text variant passes on the downloaded body.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public partial class ApiManager
{
	private sealed class RequestTimeoutIterator : IEnumerator, IDisposable, IEnumerator<object>
	{
		internal UnityWebRequest request;

		internal object _current;

		internal bool _disposing;

		internal int _state;

		[DebuggerHidden]
		public RequestTimeoutIterator()
		{
		}

		object IEnumerator.Current
		{
			[DebuggerHidden]
			get
			{
				return _current;
			}
		}

		object IEnumerator<object>.Current
		{
			[DebuggerHidden]
			get
			{
				return _current;
			}
		}

		[DebuggerHidden]
		public void Dispose()
		{
			_disposing = true;
			_state = -1;
		}

		public bool MoveNext()
		{
			// Reading the state and then clearing it to -1 means only a step that re-arms the
			// state continues. After the state-1 step, every later call returns false.
			uint step = (uint)_state;
			_state = -1;
			switch (step)
			{
			case 0u:
				_current = new WaitForSeconds(loadingPanelTime);
				if (!_disposing)
				{
					_state = 1;
				}
				return true;
			case 1u:
				if (!request.isDone)
				{
					// The panel appears only in the scene named "Game" and only when not already
					// visible, so repeated checks don't show it twice.
					if (SceneManager.GetActiveScene().name == "Game" && !Singleton<PanelManager>.Instance.IsPanelVisible(Panel.WaitingForServerResponse))
					{
						Singleton<Loading>.Instance.ShowWaitingForServerResponsePanel(request.url);
					}
				}
				_state = -1;
				break;
			}
			return false;
		}

		[DebuggerHidden]
		public void Reset()
		{
			// Restarting is unsupported; use a new iterator to wait again.
			throw new NotSupportedException();
		}
	}

	private sealed class RequestCallbacks
	{
		internal UnityAction onSuccess;

		internal UnityAction onFailure;

		internal void HandleCompletion(bool success)
		{
			if (success)
			{
				if (onSuccess != null)
				{
					onSuccess();
				}
			}
			else if (onFailure != null)
			{
				onFailure();
			}
		}
	}

	private sealed partial class RequestTextCallbacks
	{
		internal UnityAction<string> onSuccess;

		internal UnityWebRequest request;

		internal UnityAction onFailure;

		public RequestTextCallbacks()
		{
		}

		internal void HandleCompletion(bool success)
		{
			if (success)
			{
				if (onSuccess != null)
				{
					// The request field must be set before completion, since the text is read at
					// the moment of the call.
					onSuccess(request.downloadHandler.text);
				}
			}
			else if (onFailure != null)
			{
				onFailure();
			}
		}
	}
}
