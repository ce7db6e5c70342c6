/*
 * Describes one language by name and code, packing enabled, unloadable and loaded states into
 * Flags bits, where a cleared bit means the state holds.
 */
using System;

namespace I2.Loc
{
	[Serializable]
	public class LanguageData
	{
		public string		Name;
		public string		Code;
		public byte			Flags;
		[NonSerialized] public bool Compressed;

        public bool CanBeUnloaded()
        {
            return (Flags & 2) == 0;
        }

        public bool IsEnabled()
        {
            return (Flags & 1) == 0;
        }

        public void SetLoaded(bool loaded)
        {
            if (loaded)
            {
                Flags = ((byte)(Flags & ~(4)));
            }
            else
            {
                // 1 << 2 is 4, the bit cleared above, so a set bit marks the language unloaded.
                Flags = ((byte)(Flags | 1 << 2));
            }
        }

        public bool IsLoaded()
        {
            return (Flags & 1 << 2) == 0;
        }
    }
}
