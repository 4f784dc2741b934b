/*
 * Shows a Unity Ads ad only when one is ready, and reports whether an ad is on screen.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class AdsScript : MonoBehaviour {
		
	public AdsScript ()
	{
	}
	public void ShowAd ()
	{
		if (Advertisement.IsReady ()) {
			Advertisement.Show ();
		}
	}
	public bool IsShowing ()
	{
		if (Advertisement.isShowing) {
			return true;
		}
		return false;
	}
}
