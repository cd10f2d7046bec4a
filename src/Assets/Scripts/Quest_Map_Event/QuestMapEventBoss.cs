using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Pooled marker that shows the time left in the quest map event. Tapping it opens the event.
/// </summary>
public class QuestMapEventBoss : MonoBehaviour
{
	public const int POOL_SIZE = 1;

	public static ArrayList pool;
	public static ArrayList actives;

	public Text endsInText;
	
	private float elapsed = 0;
	
	public QuestMapEventBoss()
	{
	}
	
	private void OnCreate()
	{
		// Kept across scene loads so pooled instances can be reused.
		GameObject.DontDestroyOnLoad(gameObject);
		Init();
	}
	    
	private void Update()
	{
		elapsed += Time.deltaTime;
		if (elapsed > 1.0f)
		{
			elapsed = 0.0f;
			double timeLeft = MainThread.GetInstance().GetQuestMapEventTimeLeft();
			// Less than one second left counts as ended.
			if (timeLeft < 1)
			{
				endsInText.text = "EVENT HAS ENDED";
			}
			else
			{
				endsInText.text = "ENDS "+MainThread.formatBigTime(timeLeft, true);
			}
		}
	}
	
	protected void Init()
	{
	}
	
	public void OnTap()
	{
		MainThread mainThread = MainThread.GetInstance();

		mainThread.GetCurrentRoom().GoToQuestMapEvent();
	}	

	/// <summary>
	/// InitPool must run first. An empty pool creates a fresh instance, so more than POOL_SIZE
	/// instances can be active.
	/// </summary>
	public static QuestMapEventBoss GetInstance()
	{
		if (pool.Count < 1)
		{
			pool.Add(MakeInstance());
		}
		QuestMapEventBoss instance = (QuestMapEventBoss)pool[0];
		pool.Remove(instance);
		actives.Add(instance);
		return instance;
	}

	public static QuestMapEventBoss MakeInstance()
	{
		AssetManager assets = AssetManager.GetInstance();
		GameObject ciGameObject;
		ciGameObject = Instantiate(assets.questMapEventBossPrefab.gameObject);
		QuestMapEventBoss ci = ciGameObject.GetComponent<QuestMapEventBoss>();
		ci.OnCreate();
		ci.gameObject.SetActive(false);
		ci.gameObject.transform.SetParent(assets.transform);
		return ci;
	}

	public static void InitPool()
	{
		if (pool == null)
		{
			pool = new ArrayList();
			actives = new ArrayList();
		}
		if (pool.Count < 1)
		{
			for (int i = 0; i < POOL_SIZE; ++i)
			{
				pool.Add(MakeInstance());
			}
		}
	}

	/// <summary>
	/// Returns this instance to the pool. The Contains checks make repeated calls harmless.
	/// </summary>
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
		while (actives.Count > 0)
		{
			QuestMapEventBoss popup = (QuestMapEventBoss)actives[0];
			actives.RemoveAt(0);
			// Destroyed Unity objects compare equal to null and are skipped.
			if (popup == null || popup.gameObject == null){
                continue;
			}
            popup.HideUI();
		}
	}
	
	/// <summary>
	/// Only pooled instances are destroyed. Active ones are left as they are.
	/// </summary>
	public static void DestroyPool()
	{
		if (pool == null)
		{
			return;
		}
		while (pool.Count > 0)
		{
			QuestMapEventBoss popup = (QuestMapEventBoss)pool[0];
			pool.RemoveAt(0);
			Destroy(popup.gameObject);
		}
	}
}
