/*
 * Pools a prefab-built widget that counts down to the end of the gather event and opens that event
 * when tapped. InitPool must run first to create the static pool and actives lists. GetInstance
 * moves an instance from pool to actives and HideUI moves it back. Cleanup returns every active
 * one, and DestroyPool destroys only what sits in the pool at that moment.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class GatherEventBoss : MonoBehaviour
{

    public const int POOL_SIZE = 1;

    public static ArrayList pool;
    public static ArrayList actives;

    public Text endsInText;

    private float elapsed;

    /// <summary>
    /// Called by MakeInstance right after instantiation, while the object still has no parent.
    /// </summary>
    void OnCreate()
    {
        Object.DontDestroyOnLoad(gameObject);

        Init();
    }

    void Update()
    {
        // The text refreshes about once a second; resetting to 0 drops the extra fraction, and
        // under one second left reads as ended.
        elapsed += Time.deltaTime;

        if (elapsed > 1)
        {
            elapsed = 0;

            double timeLeft = MainThread.GetInstance().GetGatherEventTimeLeft();

            if (timeLeft < 1)
            {
                endsInText.text = "EVENT HAS ENDED";
            }
            else
            {
                endsInText.text = "ENDS " + MainThread.formatBigTime(timeLeft, true);
            }
        }
    }

    protected void Init()
    {
    }

    public void OnTap()
    {
        MainThread mainThread = MainThread.GetInstance();

        mainThread.GetCurrentRoom().GoToGatherEvent();
    }

    public static GatherEventBoss GetInstance()
    {
        // A new instance is made when the pool is empty, so more than POOL_SIZE can exist. The one
        // returned is still inactive, and the caller must activate and place it.
        if (pool.Count < 1)
        {
            pool.Add(MakeInstance());
        }

        GatherEventBoss temp = (GatherEventBoss)pool[0];

        pool.Remove(temp);
        actives.Add(temp);

        return temp;
    }

    public static GatherEventBoss MakeInstance()
    {
        AssetManager assetManager = AssetManager.GetInstance();

        GameObject newObj = GameObject.Instantiate(assetManager.gatherEventBossPrefab.gameObject);

        GatherEventBoss temp = newObj.GetComponent<GatherEventBoss>();
        temp.OnCreate();

        temp.gameObject.SetActive(false);
        temp.gameObject.transform.SetParent(assetManager.transform);

        return temp;
    }

    public static void InitPool()
    {
        if (pool == null)
        {
            pool = new ArrayList();
            actives = new ArrayList();
        }

        if (pool.Count < POOL_SIZE)
        {
            for (int i = 0; i < POOL_SIZE; i++)
            {
                pool.Add(MakeInstance());
            }
        }
    }

    public virtual void HideUI()
    {

        gameObject.SetActive(false);
        gameObject.transform.SetParent(AssetManager.GetInstance().gameObject.transform);

        if (actives.Contains(this))
        {
            actives.Remove(this);
        }

        if (!pool.Contains(this))
        {
            pool.Add(this);
        }
    }

    public static void Cleanup()
    {
        if (actives == null)
        {
            return;
        }

        // Each entry leaves actives before HideUI runs, so the loop always ends; destroyed entries
        // are skipped and never go back to the pool.
        while (actives.Count > 0)
        {
            GatherEventBoss toBeRemoved = (GatherEventBoss)actives[0];
            actives.RemoveAt(0);

            if (toBeRemoved == null || toBeRemoved.gameObject == null)
            {
                continue;
            }
            toBeRemoved.HideUI();
        }
    }

    public static void DestroyPool()
    {

        if (pool == null)
        {
            return;
        }

        // Active instances are not touched here, so Cleanup must run first for every instance to
        // be destroyed.
        while (pool.Count > 0)
        {
            GatherEventBoss toBeDestroyed = (GatherEventBoss)pool[0];
            pool.RemoveAt(0);

            Object.Destroy(toBeDestroyed.gameObject);
        }

    }

}
