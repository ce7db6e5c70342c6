/*
 * Wraps a native iOS platform configuration: Create builds the native object, SetClientId passes a
 * non-null client id to it, and CallDispose hands the same pointer to the native dispose call.
 */
namespace GooglePlayGames.Native.PInvoke
{
	using System;
	using GooglePlayGames.Native.Cwrapper;
	using GooglePlayGames.OurUtils;
	using System.Runtime.InteropServices;

	internal sealed class IosPlatformConfiguration : PlatformConfiguration
	{
		protected override void CallDispose(HandleRef selfPointer)
		{
			global::GooglePlayGames.Native.Cwrapper.IosPlatformConfiguration.IosPlatformConfiguration_Dispose(selfPointer);
		}

		/// <summary>
		/// Private, so instances come only from Create, which wraps the pointer returned by the
		/// native constructor.
		/// </summary>
		private IosPlatformConfiguration(IntPtr selfPointer) : base(selfPointer)
		{
		}

		internal void SetClientId(string clientId)
		{
			global::GooglePlayGames.OurUtils.Misc.CheckNotNull<string>(clientId);
			global::GooglePlayGames.Native.Cwrapper.IosPlatformConfiguration.IosPlatformConfiguration_SetClientID(SelfPtr(), clientId);
		}

		internal static IosPlatformConfiguration Create()
		{
			return new IosPlatformConfiguration(global::GooglePlayGames.Native.Cwrapper.IosPlatformConfiguration.IosPlatformConfiguration_Construct());
		}
	}
}
