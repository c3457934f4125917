/*
 * Shows a cross-promotion banner that loads its image and destination link at runtime. Present
 * counts sessions in PlayerPrefs and removes the banner on the first session, when noAds is 1, or
 * when there is no texture target; otherwise it hides the renderers and starts two coroutines.
 * FetchInfo downloads the texture, then the destination link, and reveals the banner only once
 * both arrive; any other outcome destroys it. DestroyIfIncomplete removes the banner if the
 * texture has not arrived within two seconds. The promoLink and promoPressed keys stop a clicked
 * promo from returning until the link changes.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System.Text;

public partial class PromoButton : MonoBehaviour {
    /// <summary>
    /// Stays empty until the destination request returns text, and OnClick ignores clicks while it
    /// is empty.
    /// </summary>
    private string destinationUrl = string.Empty;
    /// <summary>
    /// Set by Present and cleared once the texture is applied; DestroyIfIncomplete reads it after
    /// its wait.
    /// </summary>
    private bool incomplete;
    public string destinationQueryUrl_and;
    public GameObject objectToTexture;
    public string textureQueryUrl;
    public GameObject widget;

    [Serializable]
    public class PromoSpecification {
        [Serializable]
        public class PromoItem {

           
        }
       
    }
    [Serializable]
    public class Promo
    {
        
    }
    public void Present() {
        if (!PlayerPrefs.HasKey("numSessions")) {
            PlayerPrefs.SetInt("numSessions", 1);
        } else {
            PlayerPrefs.SetInt("numSessions", PlayerPrefs.GetInt("numSessions") + 1);
        }

        if (!PlayerPrefs.HasKey("promoLink")) {
            PlayerPrefs.SetString("promoLink", "");
        }

        if (!PlayerPrefs.HasKey("promoPressed")) {
            PlayerPrefs.SetInt("promoPressed", 0);
        }

        // numSessions has just been incremented, so the very first session reads 1 and is skipped,
        // and the second reads 2 and may show the banner.
        if (objectToTexture == null || PlayerPrefs.GetInt("numSessions") <= 1 || PlayerPrefs.GetInt("noAds", 0) == 1) {
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);

        // Renderers stay hidden until FetchInfo has both the texture and a link.
        var renderers = GetComponentsInChildren<Renderer>();
        foreach (Renderer r in renderers) {
            r.enabled = false;
        }

        incomplete = true;
        StartCoroutine(FetchInfo());
        StartCoroutine(DestroyIfIncomplete(2f));
    }
    
    IEnumerator DestroyIfIncomplete(float waitTime) {
        yield return new WaitForSeconds(waitTime);
        if (incomplete) {
            Destroy(gameObject);
        }
    }

    IEnumerator FetchInfo() {
        // The query URL field is read once, when the coroutine starts.
        string destUrl = destinationQueryUrl_and;
        var wwwTexture = new WWW(textureQueryUrl);
        // Util.WWWTimeout is given two callbacks; here the first applies the texture and chains
        // the link request, and the second destroys the banner.
        yield return StartCoroutine(Util.WWWTimeout(wwwTexture, () => {
            if (wwwTexture.texture != null) {
                objectToTexture.GetComponent<Renderer>().material.mainTexture = wwwTexture.texture;
                // Clearing the flag here means the two-second limit covers only the texture
                // download, not the link request that follows.
                incomplete = false;

                var wwwDestination = new WWW(destUrl);
                StartCoroutine(Util.WWWTimeout(wwwDestination, () => {
                    if (wwwDestination.text != string.Empty) {
                        destinationUrl = wwwDestination.text;

                        //Isn't same link as last time session, reset the pressed flag
                        if (PlayerPrefs.GetString("promoLink") != destinationUrl) {
                            PlayerPrefs.SetString("promoLink", destinationUrl);
                            PlayerPrefs.SetInt("promoPressed", 0);
                        }
                        //is same link as last time and has been pressed already, then destroy and return out
                        else if (PlayerPrefs.GetInt("promoPressed") == 1) {
                            if (this.gameObject != null) {
                                Destroy(this.gameObject);
                            }
                            return;
                        }

                        // Reached for a new link or a link not yet pressed.
                        var renderers = GetComponentsInChildren<Renderer>();
                        foreach (Renderer r in renderers) {
                            r.enabled = true;
                        }
                        widget.SetActive(true);
                        GetComponent<Animation>().Play();
                        AnalyticsManager.CustomEvent("CrossPromo_Shown");
                    }
                }, () => {
                    if (this.gameObject != null) {
                        Destroy(this.gameObject);
                    }
                }));
            }
        }, () => {
            if (this.gameObject != null) {
                Destroy(this.gameObject);
            }
        }));
    }

    /// <summary>
    /// Storing promoPressed as 1 makes FetchInfo destroy the banner in later sessions for as long
    /// as the link stays the same.
    /// </summary>
    public void OnClick() {
        if (destinationUrl == string.Empty) {
            return;
        }

        Application.OpenURL(destinationUrl);
        PlayerPrefs.SetInt("promoPressed", 1);
        AnalyticsManager.CustomEvent("CrossPromo_Clicked");
        Destroy(gameObject);
    }
    
    /// <summary>
    /// Unlike OnClick this leaves promoPressed unchanged, so a dismissed promo can show again next
    /// session.
    /// </summary>
    public void OnKill() {
        AnalyticsManager.CustomEvent("CrossPromo_Dismissed");
        Destroy(gameObject);
    }

    /// <summary>
    /// The widget is hidden on enable and disable; only a successful FetchInfo turns it on.
    /// </summary>
    void OnEnable() {
        widget.SetActive(false);
    }

    void OnDisable() {
        widget.SetActive(false);
    }
}
