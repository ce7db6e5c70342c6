/*
 * Keeps a list of named string parameters on a component, adding or updating one entry per name.
 * After a change, it can ask a Localize component on the same object to localize again.
 */
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
	public class LocalizationParamsManager : MonoBehaviour, ILocalizationParamsManager
	{
		[System.Serializable]
		public struct ParamValue
		{
			public string Name;
			public string Value;
		}

		[SerializeField]
		public List<ParamValue> _Params = new List<ParamValue>();

		public void SetParameterValue(string paramName, string paramValue, bool localizeNow = true)
		{
			bool found = false;
			for (int i=0, imax=_Params.Count; i<imax; ++i)
				if (_Params[i].Name==paramName)
				{
					// ParamValue is a struct, so the element is copied, changed and written back.
					// Assigning _Params[i].Value directly would not compile.
					ParamValue par = _Params[i]; par.Value = paramValue; _Params[i]=par;
					found = true;
					break;
				}

			if (!found)
				_Params.Add ( new ParamValue(){ Name = paramName, Value = paramValue} );

			if (localizeNow)
				OnLocalize ();
		}

		public string GetParameterValue( string paramName)
		{
			if (_Params!=null)
				for (int i=0, imax=_Params.Count; i<imax; ++i)
					if (_Params[i].Name==paramName)
						return _Params[i].Value;
			// Returns null when the list is null or no entry has that name.
			return null;
		}

	    public void OnLocalize()
	    {
	        Localize loc = GetComponent<Localize>();
	        if (loc != null)
		        loc.OnLocalize (true);
	    }
	}
}
