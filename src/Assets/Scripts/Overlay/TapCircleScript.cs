/*
 * Recycles tap-feedback circle objects through two shared lists, pool and actives, which InitPool
 * creates and which GetInstance and HideUI then use, so InitPool must run first. GetInstance moves
 * a circle from pool to actives, making a new one if the pool is empty. Init grows the circle from
 * scale 0 to 2 over 0.25, and the tween's completion callback then runs Hide, which grows it to
 * 2.5 while fading it out. Hide's own callback runs HideUI, which deactivates the circle and
 * returns it to the pool, and Cleanup forces that return for every active circle.
 */
using System;
using System.Collections;
using UnityEngine;

public class TapCircleScript : MonoBehaviour
{
    /// <summary>
    /// InitPool adds a full batch of this many whenever the pool holds fewer, so a pool with 3 left
    /// grows to 11, not 8.
    /// </summary>
    public const int POOL_SIZE = 8;
    public static ArrayList pool, actives;
    private TweenHandler tweenHandler;

    void OnCreate() {
        tweenHandler = new TweenHandler(this.gameObject);
        DontDestroyOnLoad(this.gameObject);
    }

    void FixedUpdate() {
        tweenHandler.FixedUpdate();
    }

    public void Init(float posX, float posY) {
        tweenHandler.SetPos(posX, posY);
        tweenHandler.SetAlpha(1f);
        tweenHandler.SetScale(0, 0, 0);
        tweenHandler.SetTargetScale(2, 2, 2, 0.25f);
        tweenHandler.onCompleteCallback = new TweenHandler.OnTweenHandlerComplete(this.Hide);
        this.gameObject.SetActive(true);
    }

    public void Hide() {
        tweenHandler.SetTargetScale(2.5f, 2.5f, 2.5f, 0.25f);
        tweenHandler.SetTargetAlpha(0f, 0.25f);
        tweenHandler.onCompleteCallback = new TweenHandler.OnTweenHandlerComplete(HideUI);
    }

    public void HideUI() {
        this.gameObject.SetActive(false);
        this.gameObject.transform.SetParent(AssetManager.GetInstance().gameObject.transform);
        // The Contains checks let HideUI run more than once, or after Cleanup has already removed
        // the entry, without duplicating it in the pool.
        if (TapCircleScript.actives.Contains(this))
            TapCircleScript.actives.Remove(this);
        if (!TapCircleScript.pool.Contains(this))
            TapCircleScript.pool.Add(this);
    }

    public static TapCircleScript GetInstance()
    {
        if (TapCircleScript.pool.Count < 1) {
            TapCircleScript.pool.Add(MakeInstance());
        }
        TapCircleScript script = (TapCircleScript)TapCircleScript.pool[0];
        TapCircleScript.pool.Remove(script);
        TapCircleScript.actives.Add(script);
        return script;
    }

    public static TapCircleScript MakeInstance() {
        AssetManager assetManager = AssetManager.GetInstance();

        GameObject go = Instantiate(assetManager.tapCirclePrefab.gameObject);
        TapCircleScript script = go.GetComponent<TapCircleScript>();
        // OnCreate is not a Unity callback, so it is called here to build the tween handler that
        // Init and FixedUpdate rely on.
        script.OnCreate();
        script.gameObject.SetActive(false);
        script.gameObject.transform.SetParent(assetManager.gameObject.transform);
        return script;
    }

    public static void InitPool()
    {
        if (TapCircleScript.pool == null) {
            TapCircleScript.pool = new ArrayList();
            TapCircleScript.actives = new ArrayList();
        }
        if (TapCircleScript.pool.Count < POOL_SIZE) {
            for (int i = 0; i < POOL_SIZE; i++) {
                TapCircleScript.pool.Add(MakeInstance());
            }
        }
    }

    public static void Cleanup() {
        if (TapCircleScript.actives == null) {
            return;
        }
        while (TapCircleScript.actives.Count > 0) {
            TapCircleScript script = (TapCircleScript)TapCircleScript.actives[0];
            TapCircleScript.actives.RemoveAt(0);
            // Entries whose objects were destroyed are dropped from actives without going back to
            // the pool.
            if (script == null || script.gameObject == null) {
                continue;
            }
            script.tweenHandler.Stop();
            script.HideUI();
        }
    }
}
