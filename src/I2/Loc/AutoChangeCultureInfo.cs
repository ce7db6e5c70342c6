/*
 * Turns on culture-info changing in LocalizationManager when the component's Start runs.
 */
using UnityEngine;

namespace I2.Loc
{
	public class AutoChangeCultureInfo : MonoBehaviour
	{
	    public void Start () {
	        LocalizationManager.EnableChangingCultureInfo(true);
	    }
    }
}
