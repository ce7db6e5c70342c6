/*
 * Unity property attribute holding an optional filter string, empty by default.
 */
using UnityEngine;

namespace I2.Loc
{
	public class TermsPopup : PropertyAttribute
	{
		public string Filter { get; private set; }

		public TermsPopup(string Filter = "")
		{
			this.Filter = Filter;
		}
	}
}
