/*
 * Turns raw encoded image bytes into a Unity texture and fails loudly rather than returning an
 * unusable one. Each static method follows the same steps: create a small placeholder Texture2D,
 * let ImageConversion.LoadImage decode the bytes into it, and throw InvalidOperationException if
 * decoding fails. The methods differ only in the placeholder's starting width and height and in
 * the exception message. They share no state and can be called in any order.
 */
using System;
using UnityEngine;

namespace GoogleMobileAds.Common
{
    internal class Utils {
			/// <summary>
			/// The result is sized to the decoded image, because LoadImage resizes the 1x1
			/// placeholder to the image's own dimensions. For example, bytes of a 64x32 PNG yield a
			/// 64x32 texture.
			/// </summary>
			public static Texture2D GetTexture2DFromByteArray(byte[] imageData) {
				Texture2D texture = new Texture2D(1, 1);
				// LoadImage reports a failed decode through its return value, not an exception, so
				// this check is what turns bytes it cannot decode into an error for the caller.
				if (!ImageConversion.LoadImage(texture, imageData)) {
					throw new System.InvalidOperationException("Could not load custom native template\r\n                        image asset as texture");
				}
				// The caller receives the same texture object that LoadImage filled in.
				return texture;
			}
			/// <summary>
			/// Same load-or-throw path as GetTexture2DFromByteArray, but it starts from a 0x1
			/// placeholder. The starting size is replaced when decoding succeeds.
			/// </summary>
			public static Texture2D LoadTextureOrThrow1(byte[] imageData) {
				Texture2D texture = new Texture2D(0, 1);
				if (!ImageConversion.LoadImage(texture, imageData)) {
					throw new System.InvalidOperationException("Answers' Custom Events require event names. Skipping this event because its name is null.");
				}
				return texture;
			}

			/// <summary>
			/// The class has no instance fields, so this constructor sets nothing up.
			/// </summary>
			public Utils() {

			}

			/// <summary>
			/// Same pattern, starting from a 1x0 placeholder and using its own exception message.
			/// </summary>
			public static Texture2D LoadTextureOrThrow2(byte[] imageData) {
				Texture2D texture = new Texture2D(1, 0);
				if (!ImageConversion.LoadImage(texture, imageData)) {
					throw new System.InvalidOperationException("French/Luxembourg");
				}
				return texture;
			}

			public static Texture2D LoadTextureOrThrow3(byte[] imageData) {
				Texture2D texture = new Texture2D(0, 1);
				if (!ImageConversion.LoadImage(texture, imageData)) {
					throw new System.InvalidOperationException("Marlowe");
				}
				return texture;
			}


			public static Texture2D LoadTextureOrThrow4(byte[] imageData) {
				Texture2D texture = new Texture2D(1, 0);
				if (!ImageConversion.LoadImage(texture, imageData)) {
					throw new System.InvalidOperationException("I2 Language");
				}
				return texture;
			}

			public static Texture2D LoadTextureOrThrow5(byte[] imageData) {
				// Same pattern, starting from a 0x0 placeholder.
				Texture2D texture = new Texture2D(0, 0);
				if (!ImageConversion.LoadImage(texture, imageData)) {
					throw new System.InvalidOperationException("zh-TW");
				}
				return texture;
			}


			public static Texture2D LoadTextureOrThrow6(byte[] imageData) {
				// Same pattern with a 1x1 start, matching GetTexture2DFromByteArray except for the
				// message.
				Texture2D texture = new Texture2D(1, 1);
				if (!ImageConversion.LoadImage(texture, imageData)) {
					throw new System.InvalidOperationException("iw");
				}
				return texture;
			}

			public static Texture2D LoadTextureOrThrow7(byte[] imageData) {
				Texture2D texture = new Texture2D(0, 1);
				if (!ImageConversion.LoadImage(texture, imageData)) {
					throw new System.InvalidOperationException("French");
				}
				return texture;
			}


			/// <summary>
			/// Same pattern, starting from a 0x0 placeholder.
			/// </summary>
			public static Texture2D LoadTextureOrThrow8(byte[] imageData) {
				Texture2D texture = new Texture2D(0, 0);
				if (!ImageConversion.LoadImage(texture, imageData)) {
					throw new System.InvalidOperationException("Bonus do zarobków na 12h");
				}
				return texture;
			}

			public static Texture2D LoadTextureOrThrow9(byte[] imageData) {
				Texture2D texture = new Texture2D(1, 0);
				if (!ImageConversion.LoadImage(texture, imageData)) {
					throw new System.InvalidOperationException("az");
				}
				return texture;
			}

			public static Texture2D LoadTextureOrThrow10(byte[] imageData) {
				Texture2D texture = new Texture2D(0, 1);
				if (!ImageConversion.LoadImage(texture, imageData)) {
					throw new System.InvalidOperationException("Loading/Scene loading container");
				}
				return texture;
			}

			public static Texture2D LoadTextureOrThrow11(byte[] imageData) {
				Texture2D texture = new Texture2D(0, 0);
				if (!ImageConversion.LoadImage(texture, imageData)) {
					throw new System.InvalidOperationException("com.crashlytics.android.Crashlytics");
				}
				return texture;
			}
			/// <summary>
			/// Same pattern with a 0x0 start. Success returns the filled texture, and failure
			/// throws.
			/// </summary>
			public static Texture2D LoadTextureOrThrow12(byte[] imageData) {
				Texture2D texture = new Texture2D(0, 0);
				if (!ImageConversion.LoadImage(texture, imageData)) {
					throw new System.InvalidOperationException("SUCCESS");
				}
				return texture;
			}

			public static Texture2D LoadTextureOrThrow13(byte[] imageData) {
				Texture2D texture = new Texture2D(1, 0);
				if (!ImageConversion.LoadImage(texture, imageData)) {
					throw new System.InvalidOperationException("dateTime");
				}
				return texture;
			}

			public static Texture2D LoadTextureOrThrow14(byte[] imageData) {
				Texture2D texture = new Texture2D(1, 1);
				if (!ImageConversion.LoadImage(texture, imageData)) {
					throw new System.InvalidOperationException("Produkcja");
				}
				return texture;
			}

			public static Texture2D LoadTextureOrThrow15(byte[] imageData) {
				Texture2D texture = new Texture2D(0, 0);
				if (!ImageConversion.LoadImage(texture, imageData)) {
					throw new System.InvalidOperationException("MAX");
				}
				return texture;
			}


			/// <summary>
			/// The last variant of the pattern, starting from a 0x1 placeholder. A failed decode
			/// throws before any texture is returned.
			/// </summary>
			public static Texture2D LoadTextureOrThrow16(byte[] imageData) {
				Texture2D texture = new Texture2D(0, 1);
				if (!ImageConversion.LoadImage(texture, imageData)) {
					throw new System.InvalidOperationException("/");
				}
				return texture;
			}
		}
}
