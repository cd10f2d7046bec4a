/*
 * Pools the floating icon-and-text drop shown at a point on screen. InitPool must run first to
 * create the pool and actives lists; GetInstance hands out a pooled instance, creating one if none
 * is free, and records it as active. Init places the drop at the given point and slides it 30
 * units down over 0.25 with transition 3. On completion, FadeOut waits 1 and then fades alpha to 0
 * over 0.25, and that callback runs HideUI, which deactivates the drop and returns it to the pool.
 * Cleanup stops and returns every active drop at once.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TextDropScript : MonoBehaviour
{
    /// <summary>
    /// Only one instance is created up front; GetInstance makes more on demand when the pool is
    /// empty, and HideUI keeps all of them in the pool afterwards.
    /// </summary>
    public const int POOL_SIZE = 1;
    public static ArrayList pool, actives;
    public Image itemIcon;
    public Text itemText;

    private TweenHandler tweenHandler;
    /// <summary>
    /// Holds the last text written to itemText, so the label is reassigned only when the text
    /// differs from the previous use.
    /// </summary>
    private string strItemText = string.Empty;
    private MainThread mainThread;

    void OnCreate() {
        tweenHandler = new TweenHandler(this.gameObject);
        DontDestroyOnLoad(this.gameObject);
    }

    void FixedUpdate() {
        tweenHandler.FixedUpdate();
    }

    public void Init(float posX, float posY, Sprite icon, string text) {
        if (mainThread == null) {
            mainThread = MainThread.GetInstance();
        }

        itemIcon.sprite = icon;
        if (!strItemText.Equals(text)) {
            strItemText = text;
            itemText.text = text;
        }
        tweenHandler.SetPos(posX, posY);
        tweenHandler.SetAlpha(1f);
        // Alpha is reset to 1 because a recycled instance ends its previous use faded to 0 by
        // FadeOut.
        tweenHandler.SetScale(1f, 1f, 1f);
        tweenHandler.SetTargetPos(posX, posY - 30);
        tweenHandler.moveDuration = 0.25f;
        tweenHandler.transition = 3;
        tweenHandler.onCompleteCallback = new TweenHandler.OnTweenHandlerComplete(this.FadeOut);
        this.gameObject.SetActive(true);
    }

    public void FadeOut() {
        tweenHandler.SetDelay(1f);
        tweenHandler.SetTargetAlpha(0f, 0.25f);
        tweenHandler.onCompleteCallback = new TweenHandler.OnTweenHandlerComplete(HideUI);
    }

    public void HideUI() {
        this.gameObject.SetActive(false);
        this.gameObject.transform.SetParent(AssetManager.GetInstance().gameObject.transform);
        if (TextDropScript.actives.Contains(this))
            TextDropScript.actives.Remove(this);
        if (!TextDropScript.pool.Contains(this))
            TextDropScript.pool.Add(this);
    }

    public static TextDropScript GetInstance()
    {
        if (TextDropScript.pool.Count < 1) {
            TextDropScript.pool.Add(MakeInstance());
        }
        TextDropScript script = (TextDropScript)TextDropScript.pool[0];
        TextDropScript.pool.Remove(script);
        TextDropScript.actives.Add(script);
        return script;
    }

    public static TextDropScript MakeInstance()
    {
        AssetManager assetManager = AssetManager.GetInstance();

        GameObject go = Instantiate(assetManager.textDropPrefab.gameObject);
        TextDropScript script = go.GetComponent<TextDropScript>();
        script.OnCreate();
        script.gameObject.SetActive(false);
        script.gameObject.transform.SetParent(assetManager.gameObject.transform);
        return script;
    }

    public static void InitPool()
    {
        if (TextDropScript.pool == null) {
            TextDropScript.pool = new ArrayList();
            TextDropScript.actives = new ArrayList();
        }
        if (TextDropScript.pool.Count < POOL_SIZE) {
            for (int i = 0; i < POOL_SIZE; i++) {
                TextDropScript.pool.Add(MakeInstance());
            }
        }
    }

    public static void Cleanup() {
        if (TextDropScript.actives == null) {
            return;
        }
        while (TextDropScript.actives.Count > 0) {
            TextDropScript script = (TextDropScript)TextDropScript.actives[0];
            // Each entry is removed before HideUI runs, so HideUI's actives check finds nothing
            // and HideUI only adds the drop to the pool.
            TextDropScript.actives.RemoveAt(0);
            if (script == null || script.gameObject == null) {
                continue;
            }
            script.tweenHandler.Stop();
            script.HideUI();
        }
    }
}
