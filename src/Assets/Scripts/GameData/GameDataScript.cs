/*
 * Keeps one persistent object that holds game-wide services: sound toggles stored in PlayerPrefs,
 * HTTP GET and POST requests run as coroutines, a mailto launcher, one-shot sound playback and a
 * browser storage handshake. Awake keeps a single instance and copies the sound settings into
 * static flags that other scripts read directly. The browser path runs CheckLocalStorage, then
 * InitLocalStorage with the page's answer, then LoadWebGLLocalStorage, then LoadData, which parses
 * the JSON into GAME_DATA and runs the stored callback. Each step keeps its callback in a field,
 * so a second request before the first is answered replaces the earlier callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using SimpleJSON;

public class GameDataScript : MonoBehaviour
{
    public static bool SFX_ENABLED = true;
    public static bool BGM_ENABLED = true;
    /// <summary>
    /// PlayerPrefs keys where an empty value means on and any other non-blank value means off.
    /// </summary>
    private static string SFX_KEY = "_sfx";
    private static string BGM_KEY = "_bgm";

    private static GameDataScript INSTANCE;

    public AudioSource fxAudioSource;

    private static JSONClass GAME_DATA = new JSONClass();

    public delegate void OnLoadCallbackDelegate();
    private OnLoadCallbackDelegate onLoadCallback;

    public static bool HAS_WEB_GL_LOCAL_STORAGE = false;
    private OnLoadCallbackDelegate onCheckLocalStorageSuccess;
    private OnLoadCallbackDelegate onCheckLocalStorageFail;

    private void Awake()
    {
        // The first instance survives scene loads; any later copy destroys itself and returns
        // before it reads settings.
        if (INSTANCE == null)
        {
            INSTANCE = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            Destroy(this.gameObject);
            return;
        }

        // targetFrameRate only takes effect while vSync is off, so both are set together.
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 30;

        // GetPData returns null for missing, empty or whitespace-only values, so only a stored
        // non-blank string such as "0" turns sound off.
        if (this.GetPData(SFX_KEY) == null || this.GetPData(SFX_KEY) == string.Empty)
        {
            SFX_ENABLED = true;
        }
        else
        {
            SFX_ENABLED = false;
        }

        if (this.GetPData(BGM_KEY) == null || this.GetPData(BGM_KEY) == string.Empty)
        {
            BGM_ENABLED = true;
        }
        else
        {
            BGM_ENABLED = false;
        }
    }

    public static GameDataScript GetInstance()
    {
        return INSTANCE;
    }

    public delegate void HttpCallbackDelegate(WWW www);

    public WWW GET(string url, Dictionary<string, string> getVars, HttpCallbackDelegate successCallback, HttpCallbackDelegate failCallback)
    {
        var query = string.Empty;

        if (getVars != null)
        {
            foreach (var entry in getVars)
            {
                // Keys and values are escaped and joined, the first pair with ? and the rest with
                // &; {a: "1", b: "x y"} gives "?a=1&b=x+y".
                query += (query == string.Empty ? "?" : "&") + WWW.EscapeURL(entry.Key) + "=" + WWW.EscapeURL(entry.Value);
            }
        }

        WWW www = new WWW(url + query);
        // The request is returned at once, and the callbacks run later from the coroutine, so this
        // object must stay active until the request finishes.
        StartCoroutine(WaitForRequest(www, successCallback, failCallback));
        return www;
    }

    public WWW POST(string url, Dictionary<string, string> postVars, HttpCallbackDelegate successCallback, HttpCallbackDelegate failCallback)
    {
        var wwwForm = new WWWForm();

        if (postVars != null)
        {
            foreach (var entry in postVars)
            {
                wwwForm.AddField(entry.Key, entry.Value);
            }
        }

        WWW www = new WWW(url, wwwForm);
        StartCoroutine(WaitForRequest(www, successCallback, failCallback));
        return www;
    }

    IEnumerator WaitForRequest(WWW www, HttpCallbackDelegate successCallback, HttpCallbackDelegate failCallback)
    {
        // Yielding the WWW suspends until the request completes; a null error counts as success,
        // and a missing callback for either outcome is skipped.
        yield return www;

        if (www.error == null)
        {
            if (successCallback != null)
            {
                successCallback(www);
            }
        }
        else
        {
            if (failCallback != null)
            {
                failCallback(www);
            }
        }
    }

    public string GetPData(string id)
    {
        string data = PlayerPrefs.GetString(id);
        // Whitespace-only values count as absent, the same as a missing key.
        if (data == null || data.Trim().Equals(string.Empty))
        {
            return null;
        }
        return data;
    }

    public void SetPData(string id, string data)
    {
        PlayerPrefs.SetString(id, data);
    }

    public void Save()
    {
        PlayerPrefs.Save();
    }
    public void SetSFXEnabled(bool bEnabled)
    {
        if (bEnabled)
        {
            // Enabling stores an empty string rather than deleting the key, and Awake reads both
            // as on; Save then writes PlayerPrefs to disk right away.
            this.SetPData(SFX_KEY, string.Empty);
        }
        else
        {
            this.SetPData(SFX_KEY, "0");
        }
        SFX_ENABLED = bEnabled;
        this.Save();
    }
    public void SetBGMEnabled(bool bEnabled)
    {
        if (bEnabled)
        {
            this.SetPData(BGM_KEY, string.Empty);
        }
        else
        {
            this.SetPData(BGM_KEY, "0");
        }
        BGM_ENABLED = bEnabled;
        this.Save();
    }

    public static void SendEmail(string email, string subject, string body)
    {
        subject = EsapeURL(subject);
        body = EsapeURL(body);
        Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
    }

    static string EsapeURL(string url)
    {
        // EscapeURL turns spaces into +, which mail clients would show literally, so they become
        // %20; a literal plus was already escaped to %2B, so only spaces change.
        return WWW.EscapeURL(url).Replace("+", "%20");
    }

    public void PlaySFX(AudioClip clip)
    {
        if (SFX_ENABLED)
        {
            this.fxAudioSource.PlayOneShot(clip);
        }
    }

    void SaveWebGLLocalStorage()
    {
        if (HAS_WEB_GL_LOCAL_STORAGE)
        {
            Application.ExternalCall("setData", GAME_DATA.ToString());
        }
    }

    public void LoadWebGLLocalStorage(OnLoadCallbackDelegate onLoadCallback)
    {
        // The callback waits in this field until the page's answer arrives through LoadData.
        this.onLoadCallback = onLoadCallback;

        Application.ExternalCall("getData", this.gameObject.name);
    }

    public void LoadData(string data)
    {
        try
        {
            // A parse failure is ignored and leaves the previous GAME_DATA in place; the callback
            // still runs either way.
            GAME_DATA = JSONNode.Parse(data).AsObject;
        }
        catch (System.Exception)
        {

        }

        if (this.onLoadCallback != null)
        {
            this.onLoadCallback();
        }
    }

    public void CheckLocalStorage(OnLoadCallbackDelegate onCheckLocalStorageSuccess, OnLoadCallbackDelegate onCheckLocalStorageFail)
    {
        this.onCheckLocalStorageSuccess = onCheckLocalStorageSuccess;
        this.onCheckLocalStorageFail = onCheckLocalStorageFail;

        Application.ExternalCall("checkLocalStorage", this.gameObject.name);
    }

    public void InitLocalStorage(string strHasWebGLLocalStorage)
    {
        // Any value above zero means storage is available, and non-numeric text makes int.Parse
        // throw. With storage, the success callback waits for the data load; without it, the fail
        // callback runs at once.
        HAS_WEB_GL_LOCAL_STORAGE = int.Parse(strHasWebGLLocalStorage) > 0;
        if (HAS_WEB_GL_LOCAL_STORAGE)
        {
            this.LoadWebGLLocalStorage(this.onCheckLocalStorageSuccess);
        }
        else
        {
            this.onCheckLocalStorageFail();
        }
    }
}
